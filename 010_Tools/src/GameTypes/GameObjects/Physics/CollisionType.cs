namespace Tools.GameTypes.GameObjects.Physics
{
    /// <summary>
    /// How a game object takes part in the physics simulation.
    /// </summary>
    public enum CollisionType
    {
        /// <summary>
        /// A body moved by the simulation.
        /// </summary>
        Dynamic,
        /// <summary>
        /// A body that never moves.
        /// </summary>
        Static,
        /// <summary>
        /// A body placed by the game code.
        /// </summary>
        User,
        /// <summary>
        /// No body at all.
        /// </summary>
        NoCollision
    }
}
