using System;
using SyroZo.Physics.CollisionShapes;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Handles the collition between a <see cref="CollisionShapes.SphereCollisionShape"/>
    /// and a <see cref="CollisionShapes.BoxCollisionShape"/>.
    /// </summary>
    public class SphereBoxCollisionAlgorithm : ICollisionAlgorithm
    {
        /// <summary>
        /// Handles the collition between a sphere and a box shape.
        /// </summary>
        /// <param name="participant1">The first collition participant.</param>
        /// <param name="participant2">The second collition participant.</param>
        /// <param name="collisionInfo">Aggregated collition information such as contacts</param>
        public void Collide(CollisionParticipant participant1,
            CollisionParticipant participant2, CollisionInfo collisionInfo)
        {
            // After the swap participant1 is the sphere and participant2 the box, which the two
            // casts below depend on.
            CollisionHelper.SwapParticipants(ref participant1, ref participant2,
                CollisionShapeId.Sphere);

            SphereCollisionShape sphere = participant1.Shape as SphereCollisionShape;
            BoxCollisionShape box = participant2.Shape as BoxCollisionShape;

            // The sphere center is moved into box space so the box becomes axis aligned around the
            // origin and the closest point is a per-axis clamp.
            Matrix inverseBoxTransform = Matrix.Invert(participant2.WorldTransformation);
            Vector3 spherePositionInBoxSpace = Vector3.Transform(
                participant1.WorldTransformation.Translation,
                inverseBoxTransform);
            Vector3 halfExtents = box.HalfExtents;

            // Find the closest point on the box
            Vector3 closestPointOnBox = new Vector3();
            // If the center is inside the box the clamp returns the center itself, the distance is
            // zero and the penetration equals the full radius.
            closestPointOnBox.X = MathHelper.Clamp(spherePositionInBoxSpace.X, -halfExtents.X, halfExtents.X);
            closestPointOnBox.Y = MathHelper.Clamp(spherePositionInBoxSpace.Y, -halfExtents.Y, halfExtents.Y);
            closestPointOnBox.Z = MathHelper.Clamp(spherePositionInBoxSpace.Z, -halfExtents.Z, halfExtents.Z);

            // Calculate the distance to that closest point
            float distanceSquared = Vector3.DistanceSquared(closestPointOnBox, spherePositionInBoxSpace);

            // Compare the calculated radius with the radius of the sphere
            if (distanceSquared > (sphere.Radius * sphere.Radius))
            {
                // No collition occured
                return;
            }

            // Find the contact point in world space
            Vector3 worldContactPoint = Vector3.Transform(closestPointOnBox,
                participant2.WorldTransformation);

            // Calculate the penetration depth
            float penetration = sphere.Radius - (float)Math.Sqrt(distanceSquared);

            // The contact normal points from the contact point on the box towards the sphere center
            Vector3 contactNormal = participant1.WorldTransformation.Translation - worldContactPoint;
            if (contactNormal.LengthSquared() > 0f)
            {
                contactNormal.Normalize();
            }

            // Get the friction between the two rigid bodies
            float friction = CollisionHelper.GetFrictionBetweenTwoRigidBodies(
                participant1.RigidBody, participant2.RigidBody);

            // Get the restitution between the two rigid bodies
            float restitution = CollisionHelper.GetRestitutionBetweenTwoRigidBodies(
                participant1.RigidBody, participant2.RigidBody);

            // Initialize a new contact data instance
            Contact contact = Contact.GetNewInstance(participant1.RigidBody,
                participant2.RigidBody, worldContactPoint, contactNormal, penetration,
                friction, restitution);

            // The normal passed to this contact gives the character filter and the resolver the
            // direction from the box towards the sphere.
            collisionInfo.Contacts.Add(contact);
        }
    }
}
