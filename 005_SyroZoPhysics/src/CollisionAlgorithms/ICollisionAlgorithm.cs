namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Interface for collision algorithms which are used by the narrow phase implementations.
    /// </summary>
    public interface ICollisionAlgorithm
    {
        /// <summary>
        /// Detects collisions between the given rigid bodies and adds contacts to the given collection if a collision was detected.
        /// </summary>
        /// <param name="participant1">The first possible collision participant.</param>
        /// <param name="participant2">The second possible collision participant.</param>
        /// <param name="collisionInfo">The collection of collisions the contacts should be added to.</param>
        void Collide(CollisionParticipant participant1, CollisionParticipant participant2, CollisionInfo collisionInfo);
    }
}
