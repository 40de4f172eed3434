/*
 * Builds one shape out of child shapes, each placed by an offset matrix in the compound's local
 * frame, and keeps a local bounding box that grows as children are added. Callers add children,
 * may recentre them with CorrectTheCenterOfMass, and read a world box that stays cached until
 * InvalidateBoundingVolume is called. A ray is tested against each child whose box meets the ray's
 * box: the ray is moved into that child's frame, the hit is moved back out, and the nearest hit is
 * kept. The inertia tensor treats the whole compound as a solid box the size of its local bounding
 * volume.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using SyroZo.Physics.RayCasting;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;

namespace SyroZo.Physics.CollisionShapes
{
    public class CompoundCollisionShape : CollisionShape, ITriangleRayOccluder
    {
        #region Child class

        public class ChildCollisionShape
        {
            public CollisionShape Shape;
            public Matrix Offset;

            public ChildCollisionShape(CollisionShape shape, Matrix offset)
            {
                this.Shape = shape;
                this.Offset = offset;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// On equal hit distances, Intersects keeps the earlier child's hit because its comparison
        /// is strict.
        /// </summary>
        private List<ChildCollisionShape> children = new List<ChildCollisionShape>();

        private BoundingBox cachedBoudingBox;
        /// <summary>
        /// This is the union of the children's boxes in the compound's own frame. Only
        /// AddChildShape extends it and CorrectTheCenterOfMass shifts it, so editing Children
        /// directly leaves it unchanged.
        /// </summary>
        private BoundingBox localBoundingVolume = new BoundingBox();

        private CullMode cullMode = CullMode.CullCounterClockwiseFace;

        #endregion

        #region Methods (Public)

        public void AddChildShape(CollisionShape shape, Matrix offset)
        {
            // This clears any stale cache in the child, so the box read by
            // ExtendLocalBoundingVolumeForNewChild is computed for this offset.
            shape.InvalidateBoundingVolume();
            children.Add(new ChildCollisionShape(shape, offset));
            ExtendLocalBoundingVolumeForNewChild();
        }

        public override void InvalidateBoundingVolume()
        {
            base.InvalidateBoundingVolume();
            foreach (ChildCollisionShape child in children)
                child.Shape.InvalidateBoundingVolume();
        }

        /// <summary>
        /// Moves the centre of the local box to the origin by shifting every child. For example, a
        /// box from (0,0,0) to (2,4,2) has centre (1,2,1), so each offset is followed by a
        /// translation of (-1,-2,-1) and the box becomes (-1,-2,-1) to (1,2,1). The applied
        /// translation is returned.
        /// </summary>
        public Matrix CorrectTheCenterOfMass()
        {
            Vector3 centerPosition = (localBoundingVolume.Min + localBoundingVolume.Max) / 2f;
            Matrix translation = Matrix.CreateTranslation(-centerPosition);

            foreach (ChildCollisionShape ccs in children)
            {
                ccs.Offset = ccs.Offset * translation;
                ccs.Shape.InvalidateBoundingVolume();
            }

            localBoundingVolume.Min -= centerPosition;
            localBoundingVolume.Max -= centerPosition;

            return translation;
        }

        #endregion

        #region Properties (Public)

        public IList<ChildCollisionShape> Children
        {
            get { return children; }
        }

        #endregion

        #region Methods (Public)

        /// <summary>
        /// The box is recomputed only when flagged dirty. Otherwise the cached box is returned even
        /// if transform differs from the one it was built with, so the flag must be set whenever
        /// the shape moves.
        /// </summary>
        public override BoundingBox GetBoundingVolume(Matrix transform)
        {
            if (BoundingVolumeNeedsUpdate)
            {
                cachedBoudingBox = localBoundingVolume.Transform(transform);
                SignalBoundingVolumeUpdated();
            }
            return cachedBoudingBox;
        }

        public override CollisionShapeId Id
        {
            get { return CollisionShapeId.CompoundShape; }
        }

        public virtual bool Intersects(LimitedRay ray)
        {
            Vector3? intersectionPosition;
            Vector3? intersectionNormal;
            return Intersects(ray, out intersectionPosition, out intersectionNormal);
        }

        /// <summary>
        /// Position and normal are given in the compound's frame, and both outs are null when no
        /// child is hit.
        /// </summary>
        public virtual bool Intersects(LimitedRay ray, out Vector3? intersectionPosition, out Vector3? intersectionNormal)
        {
            Vector3 bestPosition = new Vector3();
            Vector3 bestNormal = new Vector3();
            float closestSqrDistance = float.MaxValue;
            BoundingBox rayBox = ray.BoundingBox;

            Vector3? intPoint = null;
            Vector3? intNormal = null;

            bool intersection = false;

            for (int i = 0; i < children.Count; i++)
            {
                ChildCollisionShape ccs = children[i];

                // This is a cheap rejection: a child whose offset box misses the ray's bounding
                // box is never tested.
                if (!ccs.Shape.GetBoundingVolume(ccs.Offset).Intersects(rayBox))
                    continue;

                LimitedRay r = LimitedRay.GetNewInstance(ray.Start, ray.End);
                // The child tests in its own frame, so the ray is carried there by the inverse of
                // the offset.
                r.Transform(Matrix.Invert(ccs.Offset));

                if (ccs.Shape is IRayOccluder)
                {
                    if(ccs.Shape is ITriangleRayOccluder)
                    { 
                        // A mirroring offset reverses triangle winding, so the requested cull mode
                        // is swapped for that child and the same faces are culled as seen from the
                        // compound. This writes the child's own CullMode, and the value stays set
                        // after the call.
                        bool hasNegativeScale = ccs.Offset.HasNegativeScale();

                        switch (cullMode)
                        {
                            case CullMode.None:
                                (ccs.Shape as ITriangleRayOccluder).CullMode = CullMode.None;
                                break;
                            case CullMode.CullClockwiseFace:
                                if (hasNegativeScale)
                                    (ccs.Shape as ITriangleRayOccluder).CullMode = CullMode.CullCounterClockwiseFace;
                                else
                                    (ccs.Shape as ITriangleRayOccluder).CullMode = CullMode.CullClockwiseFace;
                                break;
                            case CullMode.CullCounterClockwiseFace:
                                if (hasNegativeScale)
                                    (ccs.Shape as ITriangleRayOccluder).CullMode = CullMode.CullClockwiseFace;
                                else
                                    (ccs.Shape as ITriangleRayOccluder).CullMode = CullMode.CullCounterClockwiseFace;
                                break;
                        }
                    }

                    if ((ccs.Shape as IRayOccluder).Intersects(r, out intPoint, out intNormal))
                    {
                        // The squared distance is measured in the child's frame from the
                        // transformed ray start. The hit point and normal are converted back
                        // through the offset only when this hit becomes the new nearest one.
                        float distance = Vector3.DistanceSquared(r.Start, intPoint.Value);
                        if (distance < closestSqrDistance)
                        {
                            closestSqrDistance = distance;
                            bestPosition = Vector3.Transform(intPoint.Value , ccs.Offset);
                            bestNormal = Vector3.TransformNormal(intNormal.Value, ccs.Offset);
                            intersection = true;
                        }
                    }
                }
            }

            if (intersection)
            {
                intersectionPosition = bestPosition;
                intersectionNormal = bestNormal;
                return true;
            }
            else
            {
                intersectionPosition = null;
                intersectionNormal = null;
                return false;
            }
        }

        public CullMode CullMode
        {
            get { return cullMode; }
            set { cullMode = value; }
        }

        #endregion

        #region Methods (Protected)

        /// <summary>
        /// Half the local box's extents are used as a solid cuboid whatever the children's real
        /// shapes. For example, a box from (-1,-2,-1) to (1,2,1) gives a half-size of (1,2,1).
        /// </summary>
        protected override Matrix CalculateInverseInertiaTensor(float mass)
        {
            Vector3 halfSize = (localBoundingVolume.Max - localBoundingVolume.Min) / 2f;
            return InertiaTensors.CreateSolidCuboidInertiaTensor(mass, halfSize).Invert33();
        }

        #endregion

        #region Methods (Private)

        private void ExtendLocalBoundingVolumeForNewChild()
        {
            // The first child replaces the default box outright, because merging with that
            // zero-sized box at the origin would pull the origin into the result.
            if (children.Count == 1)
                localBoundingVolume = children[0].Shape.GetBoundingVolume(children[0].Offset);
            else
            {
                ChildCollisionShape ccs = children[children.Count - 1];
                localBoundingVolume = BoundingBox.CreateMerged(
                    localBoundingVolume,
                    ccs.Shape.GetBoundingVolume(ccs.Offset));
            }
        }

        #endregion

        public override CollisionShape Clone()
        {
            // The clone has its own child list and copied offset values, but each child shape is
            // the same instance as in the original. The clone is then marked dirty, which also
            // marks those shared child shapes dirty.
            CompoundCollisionShape clone = new CompoundCollisionShape();
            foreach (var child in children)
                clone.children.Add(new ChildCollisionShape(child.Shape, child.Offset));
            clone.cachedBoudingBox = this.cachedBoudingBox;
            clone.cullMode = this.cullMode;
            clone.localBoundingVolume = this.localBoundingVolume;
            clone.InvalidateBoundingVolume();
            return clone;
        }
    }
}
