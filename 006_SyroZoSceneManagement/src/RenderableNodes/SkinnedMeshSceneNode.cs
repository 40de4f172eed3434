using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// Represents an object in the world that uses "bones" to animate.
    /// </summary>
    public class SkinnedMeshSceneNode : Object3DSceneNode
    {
        #region Constants

        /// <summary>
        /// This is the string we will use to set the effect in the renderer.
        /// </summary>
        private const string effectName = "SkinnedMesh";

        #endregion

        #region Private

        /// <summary>
        /// This is the actual mesh object that contains all the skinning, animation and drawing
        /// information.
        /// </summary>
        private ISkinnedMesh skinnedMesh;

        /// <summary>
        /// This is a palette of matrices that will be used to animate the skeleton.
        /// </summary>
        private Matrix[] matrixPalette;

        private AxisAlignedBoundingBoxVolume boundingVolume;

        #endregion

        #region Constructor

        public SkinnedMeshSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// This is the method that will render the skinned mesh.
        /// </summary>
        /// <param name="renderingSet">This holds everything related to the current render pass.</param>
        public override Int32 Render(IRenderWorkingSet renderingSet)
        {
            // don't render if we don't have all the needed information
            if (!this.CanBeRendered)
            {
                return 0;
            }

            SetSharedParameters(renderingSet);
            // draw the mesh
            if (renderingSet.CurrentRenderPass == RenderPass.Solid)
            {
                // should not override material when drawing with a forward pass
                this.skinnedMesh.Render(renderingSet, this.WorldTransformation, this.matrixPalette, null);
            }
            else
            {
                // Passes use the override material here; the main pass passes null so the mesh
                // uses its own materials.
                this.skinnedMesh.Render(renderingSet, this.WorldTransformation, this.matrixPalette, this.OverrideMaterial);
            }

            ResetParameters(renderingSet);

            // The count returned is the mesh's face count, to feed polygon statistics.
            return this.skinnedMesh.NumberOfFaces;
        }

        protected override void UpdateBoundingVolume()
        {
            // Without a mesh or a palette there is no bounding volume, which matches CanBeRendered
            // being false.
            if(this.skinnedMesh == null || this.matrixPalette == null)
            {
                SetBoundingVolume(null);
                return;
            }

            //current version only uses the root bone

            BoundingBox boundingBox = ((AxisAlignedBoundingBoxVolume)this.skinnedMesh.BoundingVolume).BoundingBox;

            // Only the first palette matrix is applied before the world transform, so animation of
            // other bones does not enlarge the box. The cast above assumes the mesh volume is an
            // AxisAlignedBoundingBoxVolume.
            boundingBox = boundingBox.Transform(this.matrixPalette[0] * this.WorldTransformation);

            // The volume object is reused after the first call and only its box is updated.
            if(this.boundingVolume == null)
            {
                this.boundingVolume = new AxisAlignedBoundingBoxVolume(boundingBox);
            }
            else
            {
                this.boundingVolume.BoundingBox = boundingBox;
            }

            SetBoundingVolume(this.boundingVolume);
        }
        #endregion

        #region Properties

        #region overrides

        /// <summary>
        /// Returns the name of the effect used to draw this model with.
        /// </summary>
        protected override String EffectName
        {
            get { return effectName; }
        }

        #endregion

        /// <summary>
        /// Gets / Sets the skinned mesh object used to store all the skinning,
        /// animation, and drawing information.
        /// </summary>
        public ISkinnedMesh SkinnedMesh
        {
            get { return this.skinnedMesh; }
            set 
            { 
                this.skinnedMesh = value;

                if (this.skinnedMesh != null)
                {
                    // Setting a mesh replaces OverrideMaterial with the mesh's own material;
                    // setting null leaves the previous one in place.
                    this.OverrideMaterial = this.skinnedMesh.Material;
                }
                // Both setters rebuild the bounds, so assigning the palette each frame also
                // updates culling.
                UpdateBoundingVolume();
            }
        }

        /// <summary>
        /// Gets / Sets the matrix palette that will be passed the shader for animation.
        /// </summary>
        public Matrix[] MatrixPalette
        {
            get { return this.matrixPalette; }
            set
            {
                this.matrixPalette = value;
                UpdateBoundingVolume();
            }
        }

        #region overrides

        /// <summary>
        /// Indicates whether or not we can render this scene node.
        /// </summary>
        protected override Boolean CanBeRendered
        {
            get { return this.skinnedMesh != null && this.matrixPalette != null; }
        }
        #endregion

        #endregion
    }
}
