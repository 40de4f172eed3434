/*
 * Unit tests of the physics library without the game: rigid bodies built by Body are put into a
 * World by WorldWith and stepped at 1/60 s, and then their positions, velocities, contacts and ray
 * hits are checked. Ray tests use a LimitedRay from a start point to an end point, and the octree
 * tests hand the occluder an Owner whose bounds accept every ray.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Physics;
using SyroZo.Physics.CollisionAlgorithms;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Physics.ContactResolution;
using SyroZo.Physics.PhysicalCharacters;
using SyroZo.Physics.RayCasting;
using SyroZo.Utilities.Core;
using Xunit;

namespace FreedomQuest.Tests
{
    public class PhysicsTests
    {
        /// <summary>
        /// An inverse mass of 0 makes a body that is not moved by collisions, as used for the
        /// floor, the plane and the box; 1 is used for the moving bodies.
        /// </summary>
        private static RigidBody Body(CollisionShape shape, Vector3 position, float inverseMass)
        {
            RigidBody body = new RigidBody();
            body.CollisionShape = shape;
            body.InverseMass = inverseMass;
            body.WorldTransformation = Matrix.CreateTranslation(position);
            return body;
        }

        // A 10 x 10 floor at height 0, wound so that its faces point up.
        private static RigidBody Floor()
        {
            // The two triangles 0-1-3 and 1-2-3 split the square along its diagonal from (5,0,-5)
            // to (-5,0,5).
            Vector3[] vertices = { new Vector3(-5, 0, -5), new Vector3(5, 0, -5), new Vector3(5, 0, 5), new Vector3(-5, 0, 5) };
            return Body(new IndexedTriangleMeshCollisionShape(vertices, new[] { 0, 1, 3, 1, 2, 3 }), Vector3.Zero, 0);
        }

        private static World WorldWith(params RigidBody[] bodies)
        {
            World world = new World(0, null);
            // Bodies are added to the world after it is built, in argument order.
            foreach (RigidBody body in bodies)
                world.RigidBodies.Add(body);
            return world;
        }

        [Fact]
        public void BodyFallsUnderGravity()
        {
            RigidBody ball = Body(new SphereCollisionShape(0.5f, true), Vector3.Zero, 1);
            World world = WorldWith(ball);
            // Sixty steps of 1/60 s make one second of free fall: about -9.8 in velocity and about
            // -4.9 in height, and the ranges leave room for the stepping error.
            for (int i = 0; i < 60; i++)
                world.Update(1 / 60f);

            Assert.InRange(ball.Position.Y, -5.2f, -4.7f);
            Assert.InRange(ball.LinearVelocity.Y, -9.9f, -9.6f);
        }

        [Fact]
        public void SphereComesToRestOnPlane()
        {
            // The ball is released two units up; after 180 steps, three seconds, its centre should
            // rest one radius, 0.5, above the plane at height 0.
            RigidBody ball = Body(new SphereCollisionShape(0.5f, true), new Vector3(0, 2, 0), 1);
            World world = WorldWith(ball, Body(new PlaneCollisionShape(Vector3.Up, 0), Vector3.Zero, 0));
            for (int i = 0; i < 180; i++)
                world.Update(1 / 60f);

            Assert.InRange(ball.Position.Y, 0.45f, 0.55f);
        }

        [Fact]
        public void OverlappingSpheresArePushedApartEqually()
        {
            RigidBody left = Body(new SphereCollisionShape(1, true), Vector3.Zero, 1);
            RigidBody right = Body(new SphereCollisionShape(1, true), new Vector3(1.5f, 0, 0), 1);
            // Zero acceleration removes gravity, so only the contact moves them: the centres are
            // 1.5 apart with radii of 1, an overlap of 0.5, and equal inverse masses split it 0.25
            // each, giving -0.25 and 1.75.
            left.Acceleration = right.Acceleration = Vector3.Zero;
            WorldWith(left, right).Update(1 / 60f);

            Assert.Equal(-0.25f, left.Position.X, 2);
            Assert.Equal(1.75f, right.Position.X, 2);
        }

        [Fact]
        public void SphereTouchingBoxMeetsItAtTheClosestPointOfTheBox()
        {
            RigidBody ball = Body(new SphereCollisionShape(1, true), new Vector3(0.5f, 1.5f, 0), 1);
            RigidBody box = Body(new BoxCollisionShape(new Vector3(1)), Vector3.Zero, 0);
            List<Contact> contacts = new List<Contact>();

            // The box is the first participant and the ball the second; the asserted point
            // (0.5,1,0) puts the box top at y = 1, directly below the ball centre at (0.5,1.5,0).
            new SphereBoxCollisionAlgorithm().Collide(new CollisionParticipant(box), new CollisionParticipant(ball),
                new CollisionInfo(null, contacts));

            Assert.Equal(new Vector3(0.5f, 1, 0), ContactData.GetNewInstance(Assert.Single(contacts)).ContactPoint);
        }

        [Fact]
        public void RayHitsNearSideOfSphere()
        {
            RigidBody ball = Body(new SphereCollisionShape(1, true), new Vector3(0, 0, -10), 1);

            // Along the ray, the sphere centred at z = -10 with radius 1 is first met at z = -9,
            // nine units from the start.
            RayCastResult hit = WorldWith(ball).GetRayCastResult(new LimitedRay(Vector3.Zero, new Vector3(0, 0, -20)), null);

            Assert.Same(ball, hit.RigidBody);
            Assert.Equal(9, Vector3.Distance(Vector3.Zero, hit.Position), 3);
        }

        [Fact]
        public void RayPassingBesideSphereMisses()
        {
            RigidBody ball = Body(new SphereCollisionShape(1, true), new Vector3(0, 0, -10), 1);

            // Inside the sphere's bounding box, but 1.27 from its centre line.
            Assert.Null(WorldWith(ball).GetRayCastResult(new LimitedRay(new Vector3(0.9f, 0.9f, 0), new Vector3(0.9f, 0.9f, -20)), null));
        }

        [Fact]
        public void RayHitsTriangleMeshFloor()
        {
            RigidBody floor = Floor();

            // The ray drops from y = 3 to y = -3 at x = 1, z = 2, so it meets the floor at y = 0
            // after three units, on its upward face.
            RayCastResult hit = WorldWith(floor).GetRayCastResult(new LimitedRay(new Vector3(1, 3, 2), new Vector3(1, -3, 2)), null);

            Assert.Equal(3, Vector3.Distance(new Vector3(1, 3, 2), hit.Position), 3);
            Assert.Equal(Vector3.Up, hit.Normal);
        }

        [Fact]
        public void RayFromBelowPassesThroughTriangleMeshFloor()
        {
            // The same ray reversed starts below the floor and must not hit its upward-facing
            // triangles.
            Assert.Null(WorldWith(Floor()).GetRayCastResult(new LimitedRay(new Vector3(1, -3, 2), new Vector3(1, 3, 2)), null));
        }

        [Fact]
        public void RayHitsNearestTriangleOfOctree()
        {
            List<Triangle> triangles = new List<Triangle>();
            // For each i there is a pair of unit triangles spanning x from 3i to 3i+1 and z from 0
            // to 1, one at height i-1 and one at height i.
            for (int i = 0; i < 4; i++)
            {
                Vector3 corner = new Vector3(i * 3, i, 0);
                triangles.Add(new Triangle(corner - Vector3.UnitY, corner - Vector3.UnitY + Vector3.UnitX, corner - Vector3.UnitY + Vector3.UnitZ));
                triangles.Add(new Triangle(corner, corner + Vector3.UnitX, corner + Vector3.UnitZ));
            }
            OctreeRayOccluder octree = new OctreeRayOccluder(triangles, 1, 4, new Owner());
            Vector3? position, normal;

            // At x = 6.2, z = 0.2 the ray passes the pair for i = 2; the upper triangle at y = 2
            // is nearer than the one at y = 1, so the hit lies 10 - 2 = 8 below the start.
            Assert.True(octree.Intersects(new LimitedRay(new Vector3(6.2f, 10, 0.2f), new Vector3(6.2f, -10, 0.2f)), out position, out normal));
            Assert.Equal(8, 10 - position.Value.Y, 3);
        }

        [Fact]
        public void RayBetweenOctreeTrianglesMisses()
        {
            List<Triangle> triangles = new List<Triangle>();
            for (int i = 0; i < 4; i++)
                triangles.Add(new Triangle(new Vector3(i * 3, i, 0), new Vector3(i * 3 + 1, i, 0), new Vector3(i * 3, i, 1)));
            OctreeRayOccluder octree = new OctreeRayOccluder(triangles, 1, 4, new Owner());
            Vector3? position, normal;

            Assert.False(octree.Intersects(new LimitedRay(new Vector3(4.5f, 10, 0.2f), new Vector3(4.5f, -10, 0.2f)), out position, out normal));
        }

        [Fact]
        public void CharacterStandsOnFloor()
        {
            RigidBody floor = Floor();
            World world = WorldWith(floor);
            PhysicalCharacter character = new PhysicalCharacter(world);
            character.Enabled = true;
            character.RigidBody.Position = new Vector3(0, 1, 0);
            // The character is updated before the world on each of 120 frames, two seconds; it
            // starts one unit above the floor and must end with its position within -0.1 to 0.05
            // of the floor height.
            for (int i = 0; i < 120; i++)
            {
                character.Update(1 / 60f);
                world.Update(1 / 60f);
            }

            Assert.Same(floor, character.GroundRigidBody);
            Assert.InRange(character.RigidBody.Position.Y, -0.1f, 0.05f);
        }

        /// <summary>
        /// An object at the origin whose bounds let every ray through to the occluder.
        /// </summary>
        private class Owner : IObject3D, IBoundingVolume
        {
            /// <summary>
            /// An identity transform that ignores writes keeps the owner at the origin, so the
            /// triangles stay where the test placed them.
            /// </summary>
            public Matrix WorldTransformation { get { return Matrix.Identity; } set { } }
            public IBoundingVolume BoundingVolume { get { return this; } }
            /// <summary>
            /// Every ray passes the owner's bounds, so whether the occluder reports a hit depends
            /// only on its triangles.
            /// </summary>
            public bool Intersects(LimitedRay ray) { return true; }
            public Vector3 Center { get { throw new NotSupportedException(); } }
            public float Extent { get { throw new NotSupportedException(); } }
            public bool Intersects(IBoundingVolume anotherBoundingVolume) { throw new NotSupportedException(); }
            public bool Intersects(Vector3 point) { throw new NotSupportedException(); }
            public PlaneIntersectionType GetPlaneRelationship(Plane plane) { throw new NotSupportedException(); }
            public IBoundingVolume GetTransformed(Matrix transformation) { throw new NotSupportedException(); }
            public float GetScreenSpaceSize(ICamera camera) { throw new NotSupportedException(); }
            public bool IsInsideView(ICamera camera) { throw new NotSupportedException(); }
        }
    }
}
