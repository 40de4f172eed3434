/*
 * Sets up the skinned-mesh variant of the object effect. It builds a vertex declaration for
 * position, normal, texture coordinate, four blend indices and packed blend weights. It also
 * exposes a 32-matrix palette parameter and turns on fog, lighting and shadow parameters.
 * SetMatrixPalette writes through that palette parameter, which exists only after GetTechniques
 * has run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement.Parameters;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.EffectManagement
{
    /// <summary>
    /// Represents an effect for skinned meshes.
    /// </summary>
    public class SkinnedMeshEffect : Object3DEffect
    {
        #region Private

        private const int maxPaletterSizeXBox360 = 32;
        private const int maxPaletterSizePC = 32;

        private VertexDeclaration vertexDeclaration = null;
        /// <summary>
        /// This field is created in GetTechniques and is null until then, so SetMatrixPalette must
        /// not be called before that.
        /// </summary>
        private MatrixArrayEffectParameter matrixPalette;

        #endregion

        #region Constructor

        public SkinnedMeshEffect(Effect effect, string effectName)
            : base(effect, effectName)
        {
            // XNA VertexPositionNormalTextureWeights as a Vertex Declaration
            VertexElement[] vd = new VertexElement[]
            {
                new VertexElement(0, sizeof(float) * 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
                new VertexElement(0, sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
                new VertexElement(0, sizeof(float) * 6, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(0, sizeof(float) * 8, VertexElementFormat.Byte4, VertexElementMethod.Default, VertexElementUsage.BlendIndices, 0),
                new VertexElement(0, sizeof(float) * 8 + sizeof(byte) * 4, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.BlendWeight, 0)
            };

            // The declaration is built on the wrapped effect's graphics device and returned
            // through the VertexDeclaration override.
            vertexDeclaration = new VertexDeclaration(effect.GraphicsDevice, vd);
        }

        #endregion

        #region Methods

        public void SetMatrixPalette(Matrix[] matrixPalette)
        {
            this.matrixPalette.CurrentValue = matrixPalette;
        }
        #region overrides

        protected override void GetTechniques()
        {
            // The palette parameter is created before base.GetTechniques runs, with room for 32
            // matrices.
            this.matrixPalette = new MatrixArrayEffectParameter(this, "MatrixPalette", maxPaletterSizeXBox360);

            base.GetTechniques();
        }

        public override int VertexStride
        {
            // This matches the declaration's byte layout: position 12, normal 12, texture
            // coordinate 8, blend indices 4 and blend weight 4, and 12+12+8+4+4 = 40.
            get { return 40; }
        }

        #endregion

        #endregion

        #region Properties

        #region overrides
        protected override bool HasFogParameters
        {
            get { return true; }
        }

        protected override bool HasLightingParameters
        {
            get { return true; }
        }

        protected override bool HasShadowParameters
        {
            get { return true; }
        }

        protected override VertexDeclaration VertexDeclaration
        {
            get { return vertexDeclaration; }
        }
        #endregion

        #endregion
    }
}
