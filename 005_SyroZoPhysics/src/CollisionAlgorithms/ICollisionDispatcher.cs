using System;
using SyroZo.Physics.CollisionShapes;
namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Interface for a collision dispatcher,
    /// an object which holds a collection of collision algorithms
    /// and delivers the collision algorithm needed for the collision between two collision shapes.
    /// </summary>
    public interface ICollisionDispatcher
    {
        /// <summary>
        /// Changes the collision algorithm for the given collision pairing.
        /// </summary>
        /// <param name="shape1">Type of the first shape.</param>
        /// <param name="shape2">Type of the second shape.</param>
        /// <param name="algorithm">The collision algorithm that checks for collisions between the given shape types.</param>
        /// <param name="setReverse">Sets the collision algorithm as well for the collision pairing with the shape types reversed.</param>
        void SetCollisionAlgorithm(CollisionShapeId shape1, CollisionShapeId shape2, ICollisionAlgorithm algorithm, Boolean setReverse);

        /// <summary>
        /// Gets the collision algorithm the given collision pairing.
        /// </summary>
        /// <param name="collisionShape1">The first collision shape.</param>
        /// <param name="collisionShape2">The second collision shape.</param>
        /// <returns>The collision algorithm the given collision pairing.</returns>
        ICollisionAlgorithm GetCollisionAlgorithm(CollisionShape collisionShape1, CollisionShape collisionShape2);
    }
}
