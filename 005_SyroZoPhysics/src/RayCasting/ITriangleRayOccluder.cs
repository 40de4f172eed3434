namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// Ray occluder whose triangle faces may be skipped by winding order.
    /// </summary>
    public interface ITriangleRayOccluder : IRayOccluder
    {
        /// <summary>
        /// Gets or sets the CullMode.
        /// </summary>
        CullMode CullMode { get; set; }
    }
}
