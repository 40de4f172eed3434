using System;

namespace SyroZo.Physics
{
    /// <summary>
    /// Interface for a force field which affects near rigid bodies.
    /// </summary>
    public interface IForceField
    {
        /// <summary>
        /// Affects the given rigid body.
        /// </summary>
        /// <param name="rigidBody">The rigid body.</param>
        /// <param name="elapsedTime">The elapsed time which is used for the frame.</param>
        void Affect(RigidBody rigidBody, Single elapsedTime);
    }
}
