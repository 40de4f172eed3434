using System.Collections.Generic;

namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Container class for some objects needed in 
    /// the collision deterection process.
    /// CollisionDispatcher and contact queue.
    /// </summary>
    public class CollisionInfo
    {
        /// <summary>
        /// The constructor stores both references directly and exposes them unchanged. The contacts
        /// that algorithms add go straight into the caller's collection.
        /// </summary>
        private ICollisionDispatcher collisionDispatcher;
        private ICollection<Contact> contacts;

        /// <summary>
        /// Initializes the container.
        /// </summary>
        public CollisionInfo(ICollisionDispatcher collisionDispatcher,
            ICollection<Contact> contacts)
        {
            this.collisionDispatcher = collisionDispatcher;
            this.contacts = contacts;
        }

        /// <summary>
        /// Gets the dispatcher.
        /// </summary>
        public ICollisionDispatcher CollisionDispatcher
        {
            get { return collisionDispatcher; }

        }

        /// <summary>
        /// Gets the contact.
        /// </summary>
        public ICollection<Contact> Contacts
        {
            get { return contacts; }
        }
    }
}
