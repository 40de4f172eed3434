/*
 * Wraps a collision shape that supports triangle ray tests as a ray occluder placed by its owner's
 * world transform. Each query moves the world-space ray into local space, tests it there and maps
 * any hit back to world space.
 */
using System;
using SyroZo.Physics.RayCasting;
using SyroZo.Physics.CollisionShapes;
using Microsoft.Xna.Framework;
using SyroZo.Physics;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.Physics
{
    public class CollisionShapeRayOccluder : IRayOccluder
    {
        private ITriangleRayOccluder collisionShape;
        private IPositioned3D owner;
        public CollisionShapeRayOccluder(CollisionShape collisionShape, IPositioned3D owner)
        {
            // The cast yields null for shapes without the triangle interface, so construction
            // throws instead of the first query failing.
            this.collisionShape = collisionShape as ITriangleRayOccluder;

            if (this.collisionShape == null)
                throw new ArgumentException("collisionShape");
            
            this.owner = owner;
        }
        #region IRayOccluder Members

        public bool Intersects(LimitedRay ray, out Vector3? intersectionPosition, out Vector3? intersectionNormal)
        {
            // Building a new ray keeps the caller's ray untouched by the in-place Transform below.
            LimitedRay localRay = new LimitedRay(ray.Start, ray.End);
            localRay.Transform(Matrix.Invert(owner.WorldTransformation));
            // A negative-scale transform mirrors the geometry and reverses triangle winding, so
            // the culled face is swapped to keep culling the same side.
            this.collisionShape.CullMode = owner.WorldTransformation.HasNegativeScale() ? CullMode.CullClockwiseFace : CullMode.CullCounterClockwiseFace;

            if (this.collisionShape.Intersects(localRay, out intersectionPosition, out intersectionNormal))
            {
                intersectionPosition = Vector3.Transform(intersectionPosition.Value, owner.WorldTransformation);
                // The normal is transformed as a direction by the inverse transpose of the world
                // transform, without translation, and then normalised.
                intersectionNormal = Vector3.Normalize(Vector3.TransformNormal(intersectionNormal.Value, Matrix.Transpose(Matrix.Invert(owner.WorldTransformation))));
                return true;
            }
            intersectionPosition = null;
            intersectionNormal = null;
            return false;
        }

        public bool Intersects(LimitedRay ray)
        {
            LimitedRay localRay = new LimitedRay(ray.Start, ray.End);
            localRay.Transform(Matrix.Invert(owner.WorldTransformation));
            return this.collisionShape.Intersects(localRay);
        }

        #endregion
    }
}
