/*
 * Shared empty bounding volume that answers every query as if nothing is there: zero centre and
 * extent, no intersections, not in view and zero screen size.
 */
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// Null bounding volume provides avoiding to create volumes in creating process.
    /// </summary>
    public class NullBoundingVolume : IBoundingVolume
    {
        #region Fields
        /// <summary>
        /// The constructor is private, so this static instance reached through Singletone is the
        /// only one.
        /// </summary>
        private static NullBoundingVolume singletone = new NullBoundingVolume();
        #endregion
        #region Properties
        public static NullBoundingVolume Singletone
        {
            get { return NullBoundingVolume.singletone; }
        }
        #endregion

        #region Initalize
        private NullBoundingVolume()
        {
        }
        #endregion

        #region Implementation of IBoundingVolume

        public Vector3 Center
        {
            get { return Vector3.Zero; }
        }


        public float Extent
        {
            get { return 0.0f; }
        }


        public bool Intersects(IBoundingVolume anotherBoundingVolume)
        {
            return false;
        }

        public PlaneIntersectionType GetPlaneRelationship(Plane plane)
        {
            // Every plane gets Back, the same answer as for a volume lying entirely on the plane's
            // back side.
            return PlaneIntersectionType.Back;
        }

        public IBoundingVolume GetTransformed(Matrix transformation)
        {
            // Transforming an empty volume gives itself, so no new object is created.
            return this;
        }

        public float GetScreenSpaceSize(ICamera camera)
        {
            return 0.0f;
        }

        public bool IsInsideView(ICamera camera)
        {
            return false;
        }

        public bool Intersects(Vector3 point)
        {
            return false;
        }

        public bool Intersects(LimitedRay ray)
        {
            return false;
        }

        #endregion
    }
}
