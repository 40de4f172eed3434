namespace SyroZo.Physics.CollisionShapes
{
    /// <summary>
    /// Enumeration of available collision shapes.
    /// </summary>
    public enum CollisionShapeId
    {
        /// <summary>
        /// Values are used as indices into SimpleNarrowPhase's algorithm table, so order and count
        /// must stay in step with numberOfCollisionShapes.
        /// </summary>
        Sphere,
        Plane,
        Cubid,
        IndexedTriMesh,
        CompoundShape,
        Character,
    }
}
