/*
 * Solid box collision shape described by half extents and centred on its local origin. Its local
 * bounds run from −halfExtents to halfExtents and are transformed on each bounding-volume query.
 * The inverse inertia tensor is built from the full side lengths.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities;

namespace SyroZo.Physics.CollisionShapes
{
    public class BoxCollisionShape : CollisionShape
    {
        private BoundingBox localBoundingBox;
        private Vector3 halfExtents;

        public BoxCollisionShape(Vector3 halfExtents)
        {
            this.halfExtents = halfExtents;
            this.localBoundingBox = new BoundingBox(-halfExtents, halfExtents);
        }

        public Vector3 HalfExtents { get { return this.halfExtents; } }

        public override BoundingBox GetBoundingVolume(Matrix transform)
        {
            return this.localBoundingBox.Transform(transform);
        }

        public override CollisionShapeId Id
        {
            get { return CollisionShapeId.Cubid; }
        }

        protected override Matrix CalculateInverseInertiaTensor(float mass)
        {
            // Side lengths are twice the half extents; for example, half extents (1,2,3) pass
            // (2,4,6).
            return InertiaTensors.CreateSolidCuboidInertiaTensor(mass, this.halfExtents * 2).Invert33();
        }

        public override CollisionShape Clone()
        {
            BoxCollisionShape cloned = new BoxCollisionShape(this.halfExtents);
            cloned.localBoundingBox = this.localBoundingBox;
            return cloned;
        }
    }
}
