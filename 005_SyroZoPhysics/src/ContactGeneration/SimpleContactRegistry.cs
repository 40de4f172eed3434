using System;
using System.Collections.Generic;
using System.Linq;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Very simple implementation of the IContactRegistry interface which registers all contacts in one collection.
    /// </summary>
    internal class SimpleContactRegistry : IContactRegistry
    {
        #region Private Variables

        private List<Contact> contacts = new List<Contact>();
        /// <summary>
        /// The single batch is the contacts list itself, not a copy, so clearing or adding to
        /// contacts is seen through GetContactBatches.
        /// </summary>
        private IList<IList<Contact>> contactBatches = new List<IList<Contact>>();

        #endregion

        #region Constructors
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleContactRegistry()
        {
            // Done once here; PrepareForNewFrame clears the list in place and keeps this batch
            // entry valid.
            this.contactBatches.Add(this.contacts);
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Removes all contacts from the registry.
        /// </summary>
        public void PrepareForNewFrame()
        {
            // Only clears; the list must not be replaced, or the batch registered in the
            // constructor would go stale.
            this.contacts.Clear();
        }
        
        /// <summary>
        /// Adds a contact to the collection of contacts.
        /// </summary>
        /// <param name="contact">The contact.</param>
        public void AddContact(Contact contact)
        {
            this.contacts.Add(contact);
        }
        
        /// <summary>
        /// Throws Contacts into contact type specific batches. (Does nothing in this implementation)
        /// </summary>
        public void PreprocessContacts()
        { }

        /// <summary>
        /// Gets all contacts in the registry.
        /// </summary>
        /// <returns>All contacts in the registry.</returns>
        public IList<IList<Contact>> GetContactBatches()
        {
            // Always one batch holding every contact, since PreprocessContacts does no sorting.
            return this.contactBatches;
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets the number of contacts in the registry.
        /// </summary>
        /// <value>The number of contacts in the registry.</value>
        public Int32 NumberOfContacts
        {
            get { return this.contacts.Count; }
        }

        #endregion
    }
}
