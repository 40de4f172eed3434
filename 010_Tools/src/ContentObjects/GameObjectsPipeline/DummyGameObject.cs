using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// Stands for a game object that has no model: a box of the given size at a placement.
    /// </summary>
    public class DummyGameObject
    {
        BoundingBox box;

        /// <summary>
        /// Creates the box of the given properties, at the origin.
        /// </summary>
        public DummyGameObject(DummyMeshProperties properties)
        {
            box = new BoundingBox(-properties.Extents / 2f, properties.Extents / 2f);
            WorldTransformation = Matrix.Identity;
        }

        /// <summary>
        /// Gets or sets the placement of the box.
        /// </summary>
        public Matrix WorldTransformation { get; set; }

        /// <summary>
        /// Gets the world space box around the placed box.
        /// </summary>
        public IBoundingVolume BoundingVolume
        {
            get { return new AxisAlignedBoundingBoxVolume(box.Transform(WorldTransformation)); }
        }
    }
}
