using System;
using Microsoft.Xna.Framework;
using SyroZo.Physics.ContactGeneration;

namespace SyroZo.Physics
{
    /// <summary>
    /// Represents a simple joint that connects two frictionless ball of finite
    /// radius.
    /// </summary>
    public class BallJoint : IContactGenerator
    {
        /// <summary>
        /// The two rigid bodies that are positioned at the two unques ends of
        /// this joint.
        /// </summary>
        private RigidBody[] rigidBodies = new RigidBody[2];

        /// <summary>
        /// The positions of the two rigid bodies.
        /// </summary>
        private Vector3[] positions = new Vector3[2];

        /// <summary>
        /// The maximum allowed separation distance between the bodies before
        /// the joint generates contacts. (in meters)
        /// </summary>
        private float errorTolerance;

        /// <summary>
        /// The friction of the joint.
        /// </summary>
        private float friction = 1.0f;

        /// <summary>
        /// The restitution of the joint.
        /// </summary>
        private float restitution;

        /// <summary>
        /// The elasticity of the joint.
        /// </summary>
        private float elasticity;

        /// <summary>
        /// Initializes a new BallJoint.
        /// </summary>
        /// <param name="body0">The first rigid body connected to the joint.</param>
        /// <param name="position0">The position of the first rigid body.</param>
        /// <param name="body1">The second rigid body connected to the joint.</param>
        /// <param name="position1">The position of the second rigid body.</param>
        /// <param name="errorTolerance">The error tolerance: the maximum
        /// allowed separation distance between the bodies before the joint
        /// generates contacts.</param>
        public BallJoint(RigidBody body0, Vector3 position0, RigidBody body1,
            Vector3 position1, float errorTolerance)
        {
            // Slot 0 holds the first body and its local anchor, slot 1 the second; AddContact
            // reads the pairs back by index, so a body and its anchor must share a slot.
            rigidBodies[0] = body0;
            positions[0] = position0;

            rigidBodies[1] = body1;
            positions[1] = position1;

            // No check is made here, so a negative tolerance makes AddContact report a contact
            // even when both anchors coincide.
            this.errorTolerance = errorTolerance;
        }

        /// <summary>
        /// Gets or sets the elasticity of the joint.
        /// </summary>
        /// <remarks>
        /// The elasticity defines how much the joint is allowed to stretch.
        /// A perfectly stiff rod has an elasticity of 1, and a loose rubber band
        /// can have an elasticity bigger than 1.
        /// </remarks>
        public float Elasticity
        {
            get { return elasticity; }
            set 
            {
                // Zero is allowed and gives the full overshoot as penetration; values below zero
                // could make the divisor 1 + elasticity zero or negative.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("Elasticity",
                        "Elasticity must be greater than or equal to zero.");
                }

                elasticity = value;
            }
        }

        /// <summary>
        /// Adds any potenial contacts to the contact registry.
        /// </summary>
        /// <param name="contactRegistry">The contact registry.</param>
        public void AddContact(ContactGeneration.IContactRegistry contactRegistry)
        {
            // Get the position of the joint in world space
            Vector3 pos0 = rigidBodies[0].GetPointInWorldSpace(positions[0]);
            // Both anchors are local to their own body and are mapped through each body's current
            // world transformation, so CalculateDerivedData must have run this step.
            Vector3 pos1 = rigidBodies[1].GetPointInWorldSpace(positions[1]);

            // Then check woether this exceeds the error tolerance.
            Vector3 diff = pos1 - pos0;
            float distance = diff.Length();

            // Only stretching past the tolerance is reported; any separation up to errorTolerance,
            // including zero, is left alone.
            if (distance > errorTolerance)
            {
                // Create the contact at the middle of both positions
                Vector3 contactPosition = (pos0 + pos1) * 0.5f;

                // Calculate the collision normal as the normalized version of the differnece vector.
                Vector3 contactNormal = Vector3.Normalize(diff);

                // Calculate the penetration as the difference between the distance and errorTolerance, 
                float p = distance - errorTolerance;
                // Elasticity scales the reported overshoot down: with distance 1.5, tolerance 1
                // and elasticity 1, the penetration is 0.5 / 2 = 0.25.
                p = p / (1 + elasticity);

                // Create a contact and add it to teh counterRegistry so it can be processed
                Contact contact = Contact.GetNewInstance(rigidBodies[0], rigidBodies[1],
                    contactPosition, contactNormal, p, friction, restitution);
                // Joint contacts are flagged high priority so the resolver can treat them apart
                // from ordinary collision contacts.
                contact.IsHighPriority = true;
                contactRegistry.AddContact(contact);
            }
        }
    }
}
