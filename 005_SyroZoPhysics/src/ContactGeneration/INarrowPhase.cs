using System.Collections.Generic;
using System.Linq;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Interface for a narrow phase implementation,
    /// which refines Contacts from potential contacts and
    /// adds the contacts to a contact registry.
    /// </summary>
    public interface INarrowPhase : IContactGenerator
    {
        /// <summary>
        /// Updates the contacts with the collection of potential contacts from the broad phase.
        /// </summary>
        /// <param name="potentialContacts">The collection of potential contacts from the broad phase.</param>
        void Update(IList<PotentialContact> potentialContacts);
    }
}
