using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionShapes
{
    /// <summary>
    /// Interface for volume shapes, which have a bounding volume.
    /// </summary>
    interface IVolumeShape
    {
        /// <summary>
        /// Gets the bounding volume.
        /// </summary>
        /// <value>The bounding volume.</value>
        BoundingBox BoundingVolume { get; }
    }
}
