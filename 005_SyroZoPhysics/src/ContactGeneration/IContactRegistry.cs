using System;
using System.Collections.Generic;
using System.Linq;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Interface for a contact registry, a collection of Contacts, where a contact generator
    /// registers its contacts.
    /// </summary>
    public interface IContactRegistry
    {
        /// <summary>
        /// Removes all contacts from the registry.
        /// </summary>
        void PrepareForNewFrame();

        /// <summary>
        /// Adds a contact to the collection of contacts.
        /// </summary>
        /// <param name="contact">The contact.</param>
        void AddContact(Contact contact);
        
        /// <summary>
        /// Throws Contacts into contact type specific batches.
        /// </summary>
        void PreprocessContacts();

        /// <summary>
        /// Gets all contacts in the registry.
        /// </summary>
        /// <returns>All contacts in the registry.</returns>
        IList<IList<Contact>> GetContactBatches();

        /// <summary>
        /// Gets the number of contacts in the registry.
        /// </summary>
        /// <value>The number of contacts in the registry.</value>
        Int32 NumberOfContacts { get; }
    }
}
