using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;

namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Checks whethter two swept spheres collide and duplicates
    ///  contact points and adds them to the collisionPoints-parameter.
    /// </summary>
    public class SphereSphereCollision : ICollisionAlgorithm
    {

        /// <summary>
        /// Determines whether two shapes collides and create the
        /// corresponding contacts in the collisionInfo parameter
        /// </summary>
        /// <param name="participant1">Collision participant(participant). 
        /// The shape can be of any type.</param>
        /// <param name="participant2">Collision participant(participant). 
        /// The shape can be of any type.</param>
        /// <param name="collisionInfo">
        /// Data storage to where the Collide method writes the 
        /// new contacts. 
        /// </param>
        public void Collide(CollisionParticipant participant1,
            CollisionParticipant participant2, CollisionInfo collisionInfo)
        {
            
            // Both participants must be spheres. This algorithm does not swap or check their
            // shapes.
            SphereCollisionShape sphere =
                participant1.Shape as SphereCollisionShape;
            SphereCollisionShape sphere2 =
                participant2.Shape as SphereCollisionShape;

            // The positions and their difference vecotor.
            Vector3 position1 = participant1.WorldTransformation.Translation;
            // The normal points from sphere 2 toward sphere 1.
            Vector3 position2 = participant2.WorldTransformation.Translation;
            // Coincident centres (distance 0) are skipped, because no direction can be taken from
            // them. Spheres that are exactly touching produce no contact either.
            Vector3 positionDifference = position2 - position1;

            // The distance between the spheres.
            float distance = positionDifference.Length();

            // No collision if the distance is 0
            // or distance equals to radiuses sum.
            if (distance <= 0 ||
                distance >= sphere.Radius + sphere2.Radius)
                return;

            // Calculate the contact normal. (Vector3 Normalized
            // opposing direction -> *-1)
            Vector3 contactNormal = positionDifference * (-1 / distance);
            
            // Calculate contact position.
            Vector3 contactPosition = participant1.WorldTransformation.Translation +
                positionDifference * 0.5f;

            // Calculate the penetration.
            float penetration = sphere.Radius + sphere2.Radius - distance;

            // Friction and restitution.
            float friction = CollisionHelper.
                GetFrictionBetweenTwoRigidBodies(participant1.RigidBody, participant2.RigidBody);
            // The contact point is the midpoint between the centres, not the middle of the
            // overlap. The two differ when the radii are not equal.
            float restitution = CollisionHelper.
                GetRestitutionBetweenTwoRigidBodies(participant1.RigidBody, participant2.RigidBody);

            // New contats.
            Contact contact = Contact.GetNewInstance(
                participant1.RigidBody,
                participant2.RigidBody,
                contactPosition, contactNormal,
                penetration, friction, restitution);

            // Set material ids for contact.
            contact.GetMaterialIdsFromBodies();

            // Add the generated collisions to the collisionInfo.
            collisionInfo.Contacts.Add(contact);
        }
    }
}
