/*
 * Describes a plane by a normal and a distance, giving it a fixed-size box and zero inverse
 * inertia.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;

namespace SyroZo.Physics.CollisionShapes
{
    public class PlaneCollisionShape : CollisionShape
    {
        private Vector3 normal;
        private float distance;

        public PlaneCollisionShape(Vector3 normal, float distance)
        {
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 Normal
        {
            get { return normal; }
        }

        public float Distance
        {
            get { return distance; }
        }

        public override BoundingBox GetBoundingVolume(Matrix transform)
        {
            // The transform is ignored; the result is always the cube from -1000 to 1000 on each
            // axis.
            return new BoundingBox(new Vector3(-1000, -1000, -1000), new Vector3(1000, 1000, 1000));
        }

        public override CollisionShapeId Id
        {
            get { return CollisionShapeId.Plane; }
        }

        protected override Matrix CalculateInverseInertiaTensor(float mass)
        {
            // All entries are zero, so no torque passed through this tensor changes the plane's
            // rotation.
            return new Matrix();
        }

        public override CollisionShape Clone()
        {
            return new PlaneCollisionShape(normal, distance);
        }
    }
}
