/*
 * Copies a physics ContactData into a pooled object and classifies the contact as None, Hit or
 * Slide from its velocity. Instances come from a static list: GetNewInstance hands out the next
 * unused one or grows the list. ReleaseAllInstances marks all of them free again without clearing
 * them. Objects obtained before a release are handed out and overwritten afterwards, so callers
 * must not keep them across it.
 */
using System;
using System.Collections.Generic;

using SyroZo.Physics;
using FreedomQuest.Common.Characters.AnimationManagement;
using Microsoft.Xna.Framework;
using SyroZo.Physics.ContactResolution;

namespace FreedomQuest.Common.Physics
{
    public class ExtendedContactData
    {
        private RigidBody[] rigidBodies = new RigidBody[2];
        private String[] materialIds = new String[2];
        private Vector3 contactPoint;
        private Vector3 contactNormal;
        private Vector3 contactVelocity;
        private ContactType collisionType;

        #region Instance Construction Shit

        /// <summary>
        /// Grows to the largest number of instances in use at once and never shrinks.
        /// </summary>
        private static List<ExtendedContactData> instaces = new List<ExtendedContactData>();
        /// <summary>
        /// Count of list entries currently handed out; entries at this index and above are free.
        /// </summary>
        private static int usedInstances = 0;

        public static ExtendedContactData GetNewInstance(ContactData contact)
        {
            ExtendedContactData newInstance = GetInstanceFromBuffer();
            // Bodies and material ids are copied element by element into the instance's own
            // arrays, so it does not hold on to the contact's arrays.
            newInstance.rigidBodies[0] = contact.RigidBodies[0];
            newInstance.rigidBodies[1] = contact.RigidBodies[1];
            newInstance.materialIds[0] = contact.MaterialIds[0];
            newInstance.materialIds[1] = contact.MaterialIds[1];
            newInstance.contactNormal = contact.ContactNormal;
            newInstance.contactPoint = contact.ContactPoint;
            newInstance.contactVelocity = contact.ContactVelocity;
            newInstance.CalculateInternals();
            return newInstance;
        }

        public static void ReleaseAllInstances()
        {
            // Resets only the counter; each instance keeps its contents until it is handed out and
            // overwritten.
            usedInstances = 0;
        }

        private static ExtendedContactData GetInstanceFromBuffer()
        {
            ExtendedContactData toReturn = null;
            int instaceCount = instaces.Count;


            // Example: with 3 pooled and 2 in use, index 2 is reused; with 3 pooled and 3 in use,
            // a new instance is appended.
            if (instaceCount > usedInstances)
            {
                toReturn = instaces[usedInstances];
                usedInstances++;
            }
            else
            {
                toReturn = new ExtendedContactData();
                ExtendedContactData.instaces.Add(toReturn);
                usedInstances++;
            }

            return toReturn;
        }

        #endregion

        #region Constructors

        private ExtendedContactData()
        {
        }

        #endregion

        #region Methods



        #endregion

        #region Properties

        public RigidBody[] RigidBodies
        {
            get { return this.rigidBodies; }
        }

        public String[] MaterialIds
        {
            get { return this.materialIds; }
            set { this.materialIds = value; }
        } 

        public Vector3 ContactPoint
        {
            get { return this.contactPoint; }
        }

        public Vector3 ContactNormal
        {
            get { return this.contactNormal; }
        }

        public Vector3 ContactVelocity
        {
            get { return this.contactVelocity; }
        }

        public ContactType CollisionType { get { return this.collisionType; } }
        #endregion

        private void CalculateInternals()
        {

            // v is the speed in the Y-Z plane; the negated X component is weighed against it
            // below.
            float v = (float)Math.Sqrt(this.contactVelocity.Y * this.contactVelocity.Y + 
                                       this.contactVelocity.Z * this.contactVelocity.Z);

            float contactVelocity = -this.contactVelocity.X;

            // Example: velocity (0.5, 0, 0) gives -0.5, below -0.1, so the contact is None.
            if (contactVelocity < -0.1f)
            {
                this.collisionType = Physics.ContactType.None;
                return;
            }


            // Example: (-2, 1, 1) gives 2 against v/2 of about 0.71, so Hit; (0.05, 3, 0) gives
            // -0.05, which is neither below -0.1 nor above 1.5, so Slide.
            if (contactVelocity > v / 2f)
            {
                this.collisionType = Physics.ContactType.Hit;
                return;
            }


            this.collisionType = Physics.ContactType.Slide;
        }
    }
}
