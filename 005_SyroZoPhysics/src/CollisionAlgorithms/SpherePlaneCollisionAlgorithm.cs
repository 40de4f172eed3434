/*
 * Tests a sphere against an infinite plane. When they overlap, it adds one contact to
 * collisionInfo whose point is the sphere centre projected onto the plane, whose normal is the
 * plane normal and whose depth is the overlap.
 */
#region Using directives

using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;

#endregion

namespace SyroZo.Physics.CollisionAlgorithms
{
    class SpherePlaneCollisionAlgorithm : ICollisionAlgorithm
    {
        #region ICollisionAlgorithm Members

        /// <summary>
        /// See <see cref="ICollisionAlgorithm.Collide"/>.
        /// </summary>
        /// <param name="participant1"></param>
        /// <param name="participant2"></param>
        /// <param name="collisionInfo"></param>
        public void Collide(CollisionParticipant participant1, CollisionParticipant participant2, CollisionInfo collisionInfo)
        {
            // The casts below need participant1 to hold the sphere and participant2 the plane
            // after this call.
            CollisionHelper.SwapParticipants(ref participant1, ref participant2, CollisionShapeId.Sphere);
            SphereCollisionShape sphereShape = participant1.Shape as SphereCollisionShape;
            PlaneCollisionShape planeShape = participant2.Shape as PlaneCollisionShape;

            // The plane is the set of points x with Normal · x = Distance. Example: normal
            // (0,1,0), Distance 0, radius 1 and centre y = 0.5 give 0.5 − (0 + 1) = −0.5.
            float distance = Vector3.Dot(planeShape.Normal, participant1.WorldTransformation.Translation);
            distance -= (planeShape.Distance + sphereShape.Radius);
            // Zero or positive means the sphere just touches or clears the plane, so no contact is
            // made.
            if (distance >= 0)
            {
                return;
            }
            // distance + Radius is the centre's signed height above the plane, so this drops the
            // centre straight onto the plane; in the example the point lands at y = 0.
            Vector3 intersectionPoint = participant1.WorldTransformation.Translation - planeShape.Normal * (distance + sphereShape.Radius);
            Vector3 contactNormal = planeShape.Normal;
            // In the example the penetration is 0.5.
            float penetration = -distance;
            float friction = CollisionHelper.GetFrictionBetweenTwoRigidBodies(participant1.RigidBody, participant2.RigidBody);
            float restitution = CollisionHelper.GetRestitutionBetweenTwoRigidBodies(participant1.RigidBody, participant2.RigidBody);
            Contact contact = Contact.GetNewInstance(participant1.RigidBody, participant2.RigidBody, intersectionPoint, contactNormal, penetration, friction, restitution);
            contact.GetMaterialIdsFromBodies();
            collisionInfo.Contacts.Add(contact);
        }

        #endregion
    }
}
