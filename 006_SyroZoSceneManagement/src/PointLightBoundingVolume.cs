/*
 * Wraps a BoundingSphere as an IBoundingVolume for point lights. View, plane, point and ray tests,
 * and tests against other volumes, use the sphere's XNA methods, and Extent is the diameter.
 * GetScreenSpaceSize multiplies a size term, radius cubed over camera distance, by a visibility
 * term. That term comes from testing thirteen points of the sphere against the view frustum.
 */
namespace SyroZo.SceneManagement
{
    using System;
    using Microsoft.Xna.Framework;
    using SyroZo.SceneManagement.RenderableNodes;
    using SyroZo.Utilities.Core;


    internal class PointLightBoundingVolume : IBoundingVolume
    {
        BoundingSphere boundingSphere;


        public BoundingSphere BoundingSphere
        {
            get { return this.boundingSphere; }
            set { this.boundingSphere = value; }
        }

        #region IBoundingVolume Members

        public Vector3 Center
        {
            get { return this.boundingSphere.Center; }
        }

        public float Extent
        {
            get { return this.boundingSphere.Radius * 2; }
        }

        public bool IsInsideView(ICamera camera)
        {
            // Partial overlap counts as visible; only a sphere fully outside the frustum is
            // rejected.
            return camera.ViewFrustum.Contains(this.boundingSphere) != ContainmentType.Disjoint;
        }

        public bool Intersects(IBoundingVolume anotherBoundingVolume)
        {
            // Only axis-aligned box and sphere volumes are handled. Any other type, including
            // another PointLightBoundingVolume, throws.
            AxisAlignedBoundingBoxVolume boxVolume = anotherBoundingVolume as AxisAlignedBoundingBoxVolume;
            if (boxVolume != null) {
                return boxVolume.BoundingBox.Intersects(this.boundingSphere);
            }

            SphereBoundingVolume sphereVolume = anotherBoundingVolume as SphereBoundingVolume;
            if (sphereVolume != null) {
                return sphereVolume.BoundingSphere.Intersects(this.boundingSphere);
            }

            throw new ApplicationException("Unsupported IBoundingVolume object: " + anotherBoundingVolume.GetType());
        }

        public PlaneIntersectionType GetPlaneRelationship(Plane plane)
        {
            return plane.Intersects(this.boundingSphere);
        }

        /// <summary>
        /// Unit offsets that, multiplied by the radius, reach the sphere surface along each axis.
        /// </summary>
        static readonly Vector3[] semiPoints = new Vector3[]{
                Vector3.UnitX, -Vector3.UnitX, 
                Vector3.UnitY, -Vector3.UnitY,
                Vector3.UnitZ, -Vector3.UnitZ,
            };

        /// <summary>
        /// Half-unit offsets that reach halfway from the center to the surface along each axis.
        /// </summary>
        static readonly Vector3[] fullPoints = new Vector3[]{
                Vector3.UnitX/2, -Vector3.UnitX/2, 
                Vector3.UnitY/2, -Vector3.UnitY/2,
                Vector3.UnitZ/2, -Vector3.UnitZ/2,
            };


        public float GetScreenSpaceSize(ICamera camera)
        {
            // Radius 2 at a distance of 8 gives 8 / 8 = 1.
            float distanceComponent = this.boundingSphere.Radius * this.boundingSphere.Radius * this.boundingSphere.Radius;
            distanceComponent /= (camera.Position - this.boundingSphere.Center).Length();


            float visibilityComponent = 1;

            foreach (Vector3 semiPoint in semiPoints) {
                Vector3 point = this.boundingSphere.Center + (semiPoint * this.boundingSphere.Radius);

                if (camera.ViewFrustum.Contains(point) != ContainmentType.Disjoint) {
                    visibilityComponent += 0.3f;
                }
            }

            foreach (Vector3 fullPoint in fullPoints) {
                Vector3 point = this.boundingSphere.Center + (fullPoint * this.boundingSphere.Radius);

                if (camera.ViewFrustum.Contains(point) != ContainmentType.Disjoint) {
                    visibilityComponent += 0.7f;
                }
            }

            if (camera.ViewFrustum.Contains(this.boundingSphere.Center) != ContainmentType.Disjoint) {
                visibilityComponent += 1;
            }

            // The divisor is 14: the starting 1, six surface points, six halfway points and the
            // center. Fully in view, the sum is 1 + 1.8 + 4.2 + 1 = 8, giving about 0.57. Fully
            // out of view, the result is 1/14.
            visibilityComponent /= 1 + semiPoints.Length + fullPoints.Length + 1;

            return distanceComponent * visibilityComponent;
        }


        public IBoundingVolume GetTransformed(Matrix transformation)
        {
            // The result is a plain sphere volume, not a point-light volume, transformed as any
            // sphere volume is.
            return new SphereBoundingVolume(this.boundingSphere).GetTransformed(transformation);
        }

        public bool Intersects(Vector3 point)
        {
            // Points on the surface count as inside.
            return this.boundingSphere.Contains(point) != ContainmentType.Disjoint;
        }


        public bool Intersects(LimitedRay ray)
        {
            return ray.Intersects(this.boundingSphere);
        }



        #endregion
    }
}
