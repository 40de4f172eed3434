using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// An implementation of IBoundingVolume for spherical bounding volumes.
    /// </summary>
    internal class SphereBoundingVolume : IBoundingVolume
    {
        BoundingSphere boundingSphere;

        /// <summary>
        /// Initializes a new instance of the <see cref="SphereBoundingVolume"/> class.
        /// </summary>
        /// <param name="boudingSphere">The bouding sphere.</param>
        public SphereBoundingVolume(BoundingSphere boudingSphere)
        {
            BoundingSphere = boudingSphere;
        }

        /// <summary>
        /// Gets or sets the bounding sphere.
        /// </summary>
        public BoundingSphere BoundingSphere
        {
            get
            {
                return boundingSphere;
            }
            set
            {
                boundingSphere = value;
            }
        }

        #region IBoundingVolume Members

        /// <summary>
        /// Gets the center of this bounding volume.
        /// </summary>
        public Vector3 Center
        {
            get
            {
                return boundingSphere.Center;
            }
        }

        /// <summary>
        /// Gets a fictional extent value for this bounding volume.
        /// This value is only used for debugging and profiling.
        /// </summary>
        public float Extent
        {
            get
            {
                // Diameter, so a radius of 5 reports an extent of 10.
                return boundingSphere.Radius * 2;
            }
        }

        /// <summary>
        /// Determines if this volume is inside the camera frustum.
        /// </summary>
        /// <param name="camera">The camera to test against.</param>
        /// <returns>True if this volume is inside the specified camera frustum.</returns>
        public bool IsInsideView(ICamera camera)
        {
            // Intersecting counts as inside, so partly visible spheres are kept.
            return (camera.ViewFrustum.Contains(boundingSphere) != ContainmentType.Disjoint);
        }

        /// <summary>
        /// Determines if this IBoundingVolume instance intersects with another IBoundingVolume instance.
        /// Supported bounding volumes are <see cref="SphereBoundingVolume"/> and <see cref="AxisAlignedBoundingBoxVolume"/>.
        /// </summary>
        /// <param name="anotherBoundingVolume">Another bounding volume to test against.</param>
        /// <returns>True if the bounding volumes intersect, false otherwise.</returns>
        /// <exception cref="ApplicationException">If an unsupported IBoundingVolume instance is passed.</exception>
        public bool Intersects(IBoundingVolume anotherBoundingVolume)
        {
            AxisAlignedBoundingBoxVolume aabv = anotherBoundingVolume as AxisAlignedBoundingBoxVolume;
            if (aabv != null)
            {
                return aabv.BoundingBox.Intersects(boundingSphere);
            }

            SphereBoundingVolume bs = anotherBoundingVolume as SphereBoundingVolume;
            if (bs != null)
            {
                return bs.boundingSphere.Intersects(boundingSphere);
            }

            // Any volume type other than the two above, including a null argument reaching
            // GetType, ends here with an exception.
            throw new ApplicationException("Unsupported IBoundingVolume object: " + anotherBoundingVolume.GetType());
        }

        /// <summary>
        /// Returns the relationship of this bouding volume to the given plane.
        /// </summary>
        /// <param name="plane">The plane to test this volume against.</param>
        /// <returns>The plane intersection type.</returns>
        public PlaneIntersectionType GetPlaneRelationship(Plane plane)
        {
            return plane.Intersects(boundingSphere);
        }

        /// <summary>
        /// Determines the screen space size of this volume from the given camera's point of view.
        /// </summary>
        /// <param name="camera">The camera used to determine the screen space size.</param>
        /// <returns>A float value representing the screen space size.</returns>
        public float GetScreenSpaceSize(ICamera camera)
        {
            // Ratio of diameter to camera distance, so the value is unitless and falls as the
            // camera moves away: radius 2 at distance 8 gives 0.5. A camera sitting exactly on the
            // center divides by zero and yields infinity.
            return (boundingSphere.Radius * 2) / (camera.Position - boundingSphere.Center).Length();
        }

        /// <summary>
        /// Gets a copy of this bouding volume that is transformed as specified.
        /// </summary>
        /// <param name="transformation">The transformation to apply.</param>
        /// <returns>A transformed version of this IBoundingVolume instance.</returns>
        public IBoundingVolume GetTransformed(Matrix transformation)
        {
            Vector3 center = boundingSphere.Center;
            // The center is transformed in place through the ref overload; translation applies to
            // it but not to the radius.
            Vector3.Transform(ref center, ref transformation, out center);
            float radius = boundingSphere.Radius;
            // The radius is scaled by the length of the longest basis row, so a uniform scale of 3
            // turns radius 1 into 3. Rotation and mirroring do not change the scale.
            float max = new Vector3(transformation.M11, transformation.M12, transformation.M13).Length();
            float row2 = new Vector3(transformation.M21, transformation.M22, transformation.M23).Length();
            float row3 = new Vector3(transformation.M31, transformation.M32, transformation.M33).Length();
            if (max < row2)
            {
                max = row2;
            }
            if (max < row3)
            {
                max = row3;
            }

            radius *= max;

            // A new volume is returned, leaving this instance unchanged.
            SphereBoundingVolume volume = new SphereBoundingVolume(new BoundingSphere(center, radius));
            return volume;
        }

        /// <summary>
        /// Determines whether this IBoundingVolume instance intersects the given point.
        /// </summary>
        /// <param name="point">The point to test against.</param>
        /// <returns>True if this instance intersect the specified point, false otherwise.</returns>
        public bool Intersects(Vector3 point)
        {
            return boundingSphere.Contains(point) != ContainmentType.Disjoint;
        }

        /// <summary>
        /// Determines whether this IBoundingVolume instance intersects the given ray.
        /// </summary>
        /// <param name="ray">The ray to test against.</param>
        /// <returns>True if this instance intersects the ray, otherwise false.</returns>
        public bool Intersects(LimitedRay ray)
        {
            return ray.Intersects(boundingSphere);
        }
        #endregion
    }
}
