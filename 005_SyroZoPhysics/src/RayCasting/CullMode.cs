using System.Linq;

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// Defines cull modes.
    /// Culling defines which sites of the object can be collided by a ray.
    /// For protected objects you cant ray cast from the protected site to the other site of the object.
    /// </summary>
    public enum CullMode
    {
        /// <summary>
        /// No cull.
        /// </summary>
        None = 1,
        /// <summary>
        /// Culls clockwise faces.
        /// </summary>
        CullClockwiseFace = 2,
        /// <summary>
        /// Culls counter clockwise faces.
        /// </summary>
        CullCounterClockwiseFace = 3
    }
}
