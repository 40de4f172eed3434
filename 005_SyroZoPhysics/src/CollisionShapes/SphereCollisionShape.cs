/*
 * Describes a sphere of fixed radius for the physics code. It gives a world bounding box from a
 * transform, an inverse inertia tensor chosen by whether the sphere is solid or hollow, a copy of
 * itself, and ray tests against a sphere centred at the local origin.
 */
using Microsoft.Xna.Framework;
using SyroZo.Physics.RayCasting;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using System;

namespace SyroZo.Physics.CollisionShapes
{
    public class SphereCollisionShape : CollisionShape, IRayOccluder
    {
        private float radius;
        private bool isSolid;        

        /// <summary>
        /// radius and isSolid are set only here, and nothing in this class changes them later.
        /// </summary>
        public SphereCollisionShape(float radius, bool isSolid)
        {
            this.radius = radius;
            this.isSolid = isSolid;
        }

        public float Radius { get { return radius; } }
        
        /// <summary>
        /// Determines whether this sphere is a solid sphere.
        /// </summary>
        public bool IsSolid { get { return isSolid; } }

        /// <summary>
        /// Only the translation of transform is read. The box is a cube of side 2·radius around it,
        /// which holds for any rotation. Example: radius 1 at (5,0,0) gives (4,-1,-1) to (6,1,1).
        /// </summary>
        public override BoundingBox GetBoundingVolume(Matrix transform)
        {
            return new BoundingBox(transform.Translation - new Vector3(radius), 
                transform.Translation + new Vector3(radius));
        }

        /// <summary>
        /// Gets the id of the shape, as in SphereCollisionShape.
        /// </summary>
        public override CollisionShapeId Id
        {
            get
            {
                return CollisionShapeId.Sphere;
            }
        }

        /// <summary>
        /// isSolid picks the solid or hollow formula for the given mass, and Invert33 inverts its
        /// 3x3 rotational part.
        /// </summary>
        protected override Matrix CalculateInverseInertiaTensor(float mass)
        {
            if (isSolid)
            {

                return InertiaTensors.CreateSolidSphereInertiaTensor(mass, Radius).Invert33();
            }
            else
            {
                return InertiaTensors.CreateHollowSphereInertiaTensor(mass, Radius).Invert33();
            }
        }
        /// <summary>
        /// Returns a new shape with the same radius and solidity.
        /// </summary>
        public override CollisionShape Clone()
        {
            return new SphereCollisionShape(radius, isSolid);
        }

        public bool Intersects(LimitedRay ray)
        {
            // The sphere is centred at the origin, so the ray must already be expressed relative
            // to the sphere's centre.
            BoundingSphere boundingSphere = new BoundingSphere(Vector3.Zero, radius);
            return ray.Intersects(boundingSphere);
        }
        public bool Intersects(LimitedRay ray, out Vector3? intersectionPosition, out Vector3? intersectionNormal)
        {
            BoundingSphere boundingSphere = new BoundingSphere(Vector3.Zero, radius);
            if (ray.Intersects(boundingSphere, out intersectionPosition))
            {
                // With the centre at the origin, the hit position also points outward. Example: a
                // hit at (0,2,0) on radius 2 gives normal (0,1,0).
                intersectionNormal = Vector3.Normalize(intersectionPosition.Value);
                return true;
            }
            // On a miss the normal is set to null, while the position is whatever the ray test
            // wrote.
            intersectionNormal = null;
            return false;
        }
    }
}
