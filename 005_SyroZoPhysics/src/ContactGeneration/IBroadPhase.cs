using System.Collections.Generic;
using SyroZo.Utilities.Core;
using SyroZo.Physics.RayCasting;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Interface for a broad phase implementation, which holds a collection of rigid bodies and
    /// detects possible collisions between them
    /// </summary>
    public interface IBroadPhase : IList<RigidBody>
    {
        /// <summary>
        /// Updates the bounding volume hierarchy, updates positions of all rigid bodies and detects potential contacts.
        /// 
        /// Call this at the beginning of a frame.
        /// </summary>
        void Update();

        /// <summary>
        /// Gets a list of all potential contacts within the broad phase.
        /// </summary>
        /// <returns>A list of all potential contacts within the broad phase.</returns>
        IList<PotentialContact> GetPotentialContacts();

        /// <summary>
        /// Gets detailed information about a ray cast.
        /// </summary>
        /// <param name="ray">The ray.</param>
        /// <param name="exceptions">The rigid bodies the ray sould not hit.</param>
        /// <returns>Information about the ray cast result.</returns>
        RayCastResult GetRayCastResult(LimitedRay ray, ICollection<RigidBody> exceptions);
    }
}
