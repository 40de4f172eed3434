/*
 * Describes the vertex layout for static meshes: position, normal and one texture coordinate in a
 * single stream, with fog, lighting and shadow support all reported as true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement
{
    public class StaticMeshEffect : Object3DEffect
    {
        private VertexDeclaration vertexDeclaration;

        public StaticMeshEffect(Effect effect, string effectName)
            :  base(effect, effectName)
        {
            // Offsets follow the packed sizes: position takes 12 bytes at 0, normal 12 at 12, and
            // texture coordinate 8 at 24, ending at byte 32.
            VertexElement[] vertexElements = new VertexElement[3];
            vertexElements[0] = new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0);
            vertexElements[1] = new VertexElement(0, 12, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0);
            vertexElements[2] = new VertexElement(0, 24, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0);
            this.vertexDeclaration = new VertexDeclaration(effect.GraphicsDevice, vertexElements);
        }

        public override int VertexStride
        {
            // Must match the end of the last element in the declaration; changing the layout means
            // changing this value too.
            get { return 32; }
        }

        protected override VertexDeclaration VertexDeclaration
        {
            get { return this.vertexDeclaration; }
        }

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
    }
}
