using System;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    /// <summary>
    /// Defines a bounding volume in terms of an axis aligned bounding box.
    /// </summary>
    public class AxisAlignedBoundingBoxVolume : IBoundingVolume
    {
        #region Fields

        private Microsoft.Xna.Framework.BoundingBox boundingBox;
        private Microsoft.Xna.Framework.Vector3 center;
        private float extent;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of AxisAlignedBoundingBoxVolume
        /// </summary>
        /// <param name="boudingBox">The bounding box that defines this volume.</param>
        public AxisAlignedBoundingBoxVolume(Microsoft.Xna.Framework.BoundingBox boudingBox)
        {
            // Goes through the setter so center and extent are derived at once.
            this.BoundingBox = boudingBox;
        }

        #endregion

        #region IBoundingVolume members

        public Microsoft.Xna.Framework.BoundingBox BoundingBox
        {
            get
            {
                return boundingBox;
            }
            set
            {
                boundingBox = value;
                // Center is the midpoint and extent is the full diagonal length; a box from
                // (0,0,0) to (2,2,2) gives a center of (1,1,1) and an extent of about 3.46.
                center = (boundingBox.Min + boundingBox.Max) / 2;
                extent = (boundingBox.Max - boundingBox.Min).Length();
            }
        }

        public Microsoft.Xna.Framework.Vector3 Center
        {
            get { return center; }
        }

        public float Extent
        {
            get { return extent; }
        }

        /// <summary>
        /// Check if this volume intersects with another bounding volume
        /// </summary>
        /// <param name="anotherBoundingVolume">The bounding volume to test against.</param>
        /// <returns>Whether the two volumes intersect.</returns>
        public bool Intersects(IBoundingVolume anotherBoundingVolume)
        {
            if (anotherBoundingVolume is AxisAlignedBoundingBoxVolume)
            {
                AxisAlignedBoundingBoxVolume anotherBox = anotherBoundingVolume as AxisAlignedBoundingBoxVolume;
                return anotherBox.boundingBox.Intersects(boundingBox);
            }
            else if (anotherBoundingVolume is SphereBoundingVolume)
            {
                SphereBoundingVolume anotherSphere = anotherBoundingVolume as SphereBoundingVolume;
                return anotherSphere.BoundingSphere.Intersects(boundingBox);
            }
            else
                throw new ApplicationException("Unsupported IBoundingVolume object: " + anotherBoundingVolume.GetType());
        }

        /// <summary>
        /// Gets the placement of this bounding volume relative to a plane.
        /// </summary>
        /// <param name="plane">The plane to test against.</param>
        /// <returns>The type of intersection this volume has with the plane.
        /// If this volume intersects the plane, returns <see cref="Microsoft.Xna.Framework.PlaneIntersectionType.Intersecting"/>.
        /// If it is behind the plane, returns <see cref="Microsoft.Xna.Framework.PlaneIntersectionType.Back"/>.
        /// If it is in front of the plane, returns <see cref="Microsoft.Xna.Framework.PlaneIntersectionType.Front"/>.
        /// </returns>
        public Microsoft.Xna.Framework.PlaneIntersectionType GetPlaneRelationship(Microsoft.Xna.Framework.Plane plane)
        {
            return plane.Intersects(boundingBox);
        }

        /// <summary>
        /// Gets the size of this volume relative to its distance from the camera.
        /// </summary>
        /// <param name="camera">The camera whose position is used.</param>
        /// <returns>The extent of this volume divided by its distance from the camera.</returns>
        public float GetScreenSpaceSize(ICamera camera)
        {
            // If the camera sits at the center the distance is zero and the result is infinite.
            return (extent) / (camera.Position - center).Length();
        }
        public IBoundingVolume GetTransformed(Microsoft.Xna.Framework.Matrix transformation)
        {
            // The result is a new axis aligned box enclosing the transformed one, so rotation can
            // make it larger.
            Microsoft.Xna.Framework.BoundingBox transformedBoundingBox = this.BoundingBox.Transform(transformation);
            return new AxisAlignedBoundingBoxVolume(transformedBoundingBox);
        }

        public bool IsInsideView(ICamera camera)
        {
            // Partial overlap with the frustum counts as visible.
            return (camera.ViewFrustum.Contains(boundingBox) != Microsoft.Xna.Framework.ContainmentType.Disjoint);
        }

        /// <summary>
        /// Determines whether a point intersects this bounding volume.
        /// </summary>
        /// <param name="point">The point to check for intersection.</param>
        /// <returns>Whether this volume's bounds intersect or contain the given point.</returns>
        public bool Intersects(Microsoft.Xna.Framework.Vector3 point)
        {
            return (boundingBox.Contains(point) != Microsoft.Xna.Framework.ContainmentType.Disjoint);
        }

        public bool Intersects(LimitedRay ray)
        {
            return ray.Intersects(this.BoundingBox);
        }

        #endregion
    }
}
