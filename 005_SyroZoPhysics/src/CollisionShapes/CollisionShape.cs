/*
 * Base for every collision shape. Subclasses supply an Id, a bounding box for a given transform, a
 * copy of themselves and their own inverse inertia tensor. This class holds the rotation switch
 * and a dirty flag that marks a subclass's cached bounding box as stale. A subclass clears the
 * flag through SignalBoundingVolumeUpdated after it rebuilds its cache.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;

namespace SyroZo.Physics.CollisionShapes
{
    public abstract class CollisionShape
    {
        #region Properties (Public)

        public abstract CollisionShapeId Id { get; }

        private bool canRotate = true;
        public bool CanRotate
        {
            get { return canRotate; }
            set { canRotate = value; }
        }

        #endregion

        #region Methods (Public)

        public abstract BoundingBox GetBoundingVolume(Matrix transform);

        public Matrix GetInverseInertiaTensor(float mass)
        {
            if (canRotate)
                return CalculateInverseInertiaTensor(mass);

            // With rotation disabled, the 3x3 part is all zero and only M44 stays 1, so
            // multiplying any torque by this matrix gives no angular change.
            Matrix fixedRotation = Matrix.Identity;
            fixedRotation.M11 = 0;
            fixedRotation.M22 = 0;
            fixedRotation.M33 = 0;

            return fixedRotation;
        }

        public abstract CollisionShape Clone();

        protected abstract Matrix CalculateInverseInertiaTensor(float mass);

        #endregion

        #region Methods (Protected)

        public virtual void InvalidateBoundingVolume()
        {
            this.boundingVolumeNeedsUpdate = true;
        }

        protected CollisionShape()
        {
        }

        protected void SignalBoundingVolumeUpdated()
        {
            this.boundingVolumeNeedsUpdate = false;
        }

        #endregion

        #region Properties (Protected)

        public bool BoundingVolumeNeedsUpdate
        {
            get { return boundingVolumeNeedsUpdate; }
        }

        #endregion

        private bool boundingVolumeNeedsUpdate;
    }
}
