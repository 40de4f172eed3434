using SyroZo.Physics;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.CameraDirecting
{
    /// <summary>
    /// Interface for abstracting the functionality needed by a camera
    /// </summary>
    public interface ICameraTarget
    {
        /// <summary>
        /// Gets the bounding volume.
        /// </summary>
        /// <value>The bounding volume.</value>
        IBoundingVolume BoundingVolume { get; }
    }
}
