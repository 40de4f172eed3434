using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.ContactResolution
{
    /// <summary>
    /// Represents detailed information about the collision between two rigid
    /// bodies.
    /// </summary>
    public class ContactData
    {
        #region static pools

        /// <summary>
        /// The pool of ContactData instances.
        /// </summary>
        private static List<ContactData> instaces = new List<ContactData>();

        /// <summary>
        /// The number of ContactData instances that are already used.
        /// </summary>
        private static int usedInstances = 0;

        /// <summary>
        /// Gets a new ContactData instance. If no unused instance is available
        /// in the buffer, it gets created transparently.
        /// </summary>
        /// <param name="contact">The corresponding Contact instance.</param>
        /// <returns>A new ContactData instance.</returns>
        public static ContactData GetNewInstance(Contact contact)
        {
            // The returned instance is pooled and reused after ReleaseAllInstances, so a caller
            // must not keep it across that call.
            ContactData contactData = GetInstanceFromBuffer();

            // The bodies and material ids are copied element by element into this instance's own
            // arrays, so later changes to the Contact's arrays do not show here.
            contactData.rigidBodies[0] = contact.originalRigidBodies[0];
            contactData.rigidBodies[1] = contact.originalRigidBodies[1];
            contactData.materialIds[0] = contact.materialIds[0];
            contactData.materialIds[1] = contact.materialIds[1];
            contactData.contactNormal = contact.contactNormal;
            contactData.contactPoint = contact.contactPoint;
            contactData.contactVelocity = contact.contactVelocity;

            return contactData;
        }

        /// <summary>
        /// Releases all instances in the buffer.
        /// </summary>
        public static void ReleaseAllInstances()
        {
            // Only the counter is reset; the objects stay in the list and their fields are
            // overwritten when handed out again, so any reference still held sees new data.
            usedInstances = 0;
        }

        /// <summary>
        /// Gets an instance from the buffer that is not in use yet. If the buffer is
        /// empty or all instances are already in use, an new instance is created that
        /// automatically gets added to the pool.
        /// </summary>
        /// <returns>A ContactData instance that is not in use.</returns>
        private static ContactData GetInstanceFromBuffer()
        {
            ContactData contactData = null;

            int count = instaces.Count;
            // The pool grows only when every existing instance is in use, so its size settles at
            // the highest number of contacts reported between two releases.
            if (count > usedInstances)
            {
                contactData = instaces[usedInstances];
                usedInstances++;
            }
            else
            {
                contactData = new ContactData();
                instaces.Add(contactData);
                usedInstances++;
            }

            return contactData;
        }

        #endregion

        /// <summary>
        /// The point of contact in world coordinates.
        /// </summary>
        private Vector3 contactPoint;

        /// <summary>
        /// The normal of the contact in world coordinate space.
        /// </summary>
        private Vector3 contactNormal;

        /// <summary>
        /// The closing velocity at the point of contact.
        /// </summary>
        private Vector3 contactVelocity;

        /// <summary>
        /// The rigid bodies taking part in this collition.
        /// </summary>
        private RigidBody[] rigidBodies = new RigidBody[2];

        /// <summary>
        /// The material ids of both rigid bodies taking part in this collition.
        /// </summary>
        private string[] materialIds = new string[2];

        /// <summary>
        /// Initializes a new ContactData.
        /// </summary>
        private ContactData()
        {
        }

        /// <summary>
        /// Gets an array with the two rigid bodies involved in this contact.
        /// </summary>
        public RigidBody[] RigidBodies
        {
            get { return rigidBodies; }
        }

        /// <summary>
        /// Gets or sets the two material ids the rigid bodies are made of which
        /// take part in this collition.
        /// </summary>
        /// <remarks>
        /// <see cref="MaterialManager"/>
        /// </remarks>
        public string[] MaterialIds
        {
            // This returns the array itself, not a copy, and the next GetNewInstance that reuses
            // this instance writes into it.
            get { return materialIds;}
            // Assigning a new array replaces the one GetNewInstance writes into; on reuse that
            // array gets the new ids written over it.
            set { materialIds = value; }
        }

        /// <summary>
        /// Gets the point of contact in world coordinates.
        /// </summary>
        public Vector3 ContactPoint
        {
            get { return contactPoint; }
        }

        /// <summary>
        /// Gets the normal of the contact in world coordinate space.
        /// </summary>
        public Vector3 ContactNormal
        {
            get { return contactNormal; }
        }

        /// <summary>
        /// Gets the closing velocity at the point of contact.
        /// </summary>
        public Vector3 ContactVelocity
        {
            get { return contactVelocity; }
        }
    }
}
