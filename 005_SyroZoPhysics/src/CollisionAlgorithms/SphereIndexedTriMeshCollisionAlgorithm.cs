using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Utilities;

namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Finds contacts between one sphere and one indexed triangle mesh. The sphere is tested in the
    /// mesh's local space, so only the sphere's centre and bounding box are transformed and the
    /// mesh vertices never are.
    /// </summary>
    class SphereIndexedTriMeshCollisionAlgorithm : ICollisionAlgorithm
    {

        /// <summary>
        /// One list shared by every call through a static field, cleared at the start of each
        /// Collide. It holds nothing between calls, and concurrent calls would overwrite each
        /// other.
        /// </summary>
        private static List<IndexedTriangle> triangleCache = 
            new List<IndexedTriangle>();

        /// <summary>
        /// Determines whether the two shapes collide and creates 
        /// the corresponding contacts in the collisionInfo if needed.
        /// </summary>
        /// <param name="participant1">Collision participant(participant). 
        /// The shape can be of any type.</param>
        /// <param name="participant2">Collision participant(participant). 
        /// The shape can be of any type.</param>
        /// <param name="collisionInfo">
        /// Data structure(info) to where the Collide method writes the 
        /// new contacts. 
        /// </param>
        public void Collide(CollisionParticipant participant1, 
            CollisionParticipant participant2, CollisionInfo collisionInfo)
        {
            // After the swap, participant1 is expected to hold the sphere, so the casts below
            // follow that order. If a shape is not the expected type, the "as" casts give null.
            CollisionHelper.SwapParticipants(ref participant1, ref participant2,
                CollisionShapeId.Sphere);
            SphereCollisionShape sphere = participant1.Shape
                as SphereCollisionShape;
            IndexedTriangleMeshCollisionShape triMesh = participant2.Shape
                as IndexedTriangleMeshCollisionShape;

            // Get bounding box around the sphere in world coordinates.
            BoundingBox sphereBoundingBox =
                sphere.GetBoundingVolume(participant1.WorldTransformation);
            // Get the inverse of triangle mesh world transformation.
            Matrix triMeshWorldTransformation =
                participant2.WorldTransformation;
            // Used to carry the world-space bounding box and the sphere centre into the mesh's
            // local space. The mesh transform is assumed to be invertible.
            Matrix triMeshInvWorldTransform = Matrix.Invert(triMeshWorldTransformation);

            // Transform sphere bounding box to local coordinates of tri mesh.
            BoundingBox localBoundingBox =
                sphereBoundingBox.Transform(triMeshInvWorldTransform);

            // Get the triangles that hit the bounding box around the sphere.
            triangleCache.Clear();
            // This is only a broad phase. A triangle returned here can still be farther than the
            // radius from the centre, which is why the exact distance test follows.
            triMesh.GetTrianglesInBoudingVolume(localBoundingBox,
                triangleCache);
            
            // No collisions
            if (triangleCache.Count == 0)
                return;

            // Get the center of sphere in world and local coordinates.
            Vector3 sphereCenter = participant1.WorldTransformation.Translation;
            // The closest-point and distance tests run in local space. The squared distance is
            // compared with the world radius squared, so this only matches world space when the
            // mesh transform does not scale.
            Vector3 localSphereCenter = Vector3.Transform(sphereCenter,
                triMeshInvWorldTransform);

            // Get the radius of sphere.
            float sphereRadiusSquared = sphere.Radius * sphere.Radius;

            // The unsquared radius is kept for the penetration depth. The squared radius is used
            // only for the cheaper comparison.
            float sphereRadius = sphere.Radius;

            Vector3 tri0;
            Vector3 tri1;
            Vector3 tri2;

            // Used to retrieve the calculated closest point.
            Vector3 localClosestPoint = Vector3.Zero;
            // Written by ClosestPtPointTriangle and not read again in this method.
            int closestFeature = 0;

            // Find collisions
            IndexedTriangle tri;
            // Each triangle that qualifies adds its own contact, so one sphere touching several
            // triangles produces several contacts.
            for (int i = 0; i < triangleCache.Count; i++)
            {
                tri = triangleCache[i];
                tri0 = triMesh.Vertices[tri.VertexIndices[0]];
                tri1 = triMesh.Vertices[tri.VertexIndices[1]];
                tri2 = triMesh.Vertices[tri.VertexIndices[2]];

                // Consider only the triangle if its normal is pointing towards
                // the sphere.
                if (Vector3.Dot(localSphereCenter - tri0, tri.Normal) > 0 &&
                    CollisionHelper.ClosestPtPointTriangle(localSphereCenter, 
                    tri0, tri1, tri2, tri.FeatureFlags, ref closestFeature,
                    ref localClosestPoint))
                {
                    // Calculate the squared distance between triangle and sphere.
                    float distanceSquared = Vector3.DistanceSquared(
                        localSphereCenter, localClosestPoint);
                    
                    // The sphere and the triangle collides if the distance
                    // is smaller than the radius.
                    if (distanceSquared <= sphereRadiusSquared)
                    {
                        // The closest point is moved back to world space before the normal is
                        // built. The normal then points from the mesh surface toward the sphere
                        // centre.
                        localClosestPoint = Vector3.Transform(
                            localClosestPoint, triMeshWorldTransformation);

                        // Calculate normal.
                        Vector3 contactNormal = sphereCenter - localClosestPoint;
                        // If the centre lies exactly on the surface, the difference is zero and
                        // normalizing it gives a non-finite normal. The front-face test above
                        // usually filters this case out.
                        contactNormal = Vector3.Normalize(contactNormal);

                        // Calculate penetration.
                        float penetration = sphereRadius -
                            (float)Math.Sqrt(distanceSquared);

                        // Get friction and restitution for the contact.
                        float friction =
                            CollisionHelper.GetFrictionBetweenTwoRigidBodies(
                            participant1.RigidBody, participant2.RigidBody);
                        // Example: with radius 1 and squared distance 0.36, the penetration is 1 -
                        // 0.6 = 0.4.
                        float restitution =
                            CollisionHelper.GetRestitutionBetweenTwoRigidBodies(
                            participant1.RigidBody, participant2.RigidBody);

                        // Create new contact.
                        Contact contact = Contact.GetNewInstance(
                            participant1.RigidBody, participant2.RigidBody,
                            localClosestPoint, contactNormal,
                            penetration, friction, restitution);

                        // Set material ids to colliding rigid bodies.
                        contact.GetMaterialIdsFromBodies();

                        // Add contat to the collisionInfo.
                        collisionInfo.Contacts.Add(contact);
                    }
                }                                        
            }            
        }
    }
}
