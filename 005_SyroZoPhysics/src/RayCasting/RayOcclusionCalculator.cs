using System.Collections.Generic;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// Calculates whether rays intersect with the rayOccluders.
    /// </summary>
    public static class RayOcclusionCalculator
    {
        /// <summary>
        /// Checks if the given ray intersects with any of the 
        /// occluder in rayOccluders.
        /// 
        /// Performance warning: If possible, use this method instead
        /// of the other overload because this does not need to
        /// calculate normal(if occluders report it) and intersection position.
        /// </summary>
        /// <param name="rayOccluders">Get ray occluders from world</param>
        /// <param name="ray">Ray that is casted.</param>
        public static bool Intersects(IEnumerable<IRayOccluder> rayOccluders, 
            LimitedRay ray)
        {
            // Stops at the first occluder that reports a hit, so the result does not depend on
            // which occluder is nearest.
            foreach (IRayOccluder rayOccluder in rayOccluders)
                if (rayOccluder.Intersects(ray))
                    return true;

            // An empty occluder sequence gives false.
            return false;
        }

        /// <summary>
        /// Checks if the given ray intersects with any of the 
        /// occluder in rayOccluders and gets the position of 
        /// the closest intersection. Also gets normal of the 
        /// intersection if the occluder reports it.
        /// </summary>
        /// <param name="rayOccluders">Get ray occluders from world</param>
        /// <param name="ray">Ray that is casted.</param>
        /// <param name="intersectionPosition">Position where the ray 
        /// intersects with the ray occluder.
        /// (will be null if there is no intersection)
        /// </param>
        /// <param name="intersectionNormal">Normal of the intersection
        /// position if occluder report it.        
        /// (will be null if there is no intersection or 
        /// occluder does not report)
        /// </param> 
        /// <param name="intersectedOccluder">The ray occluder that is
        /// intersected by the ray and is closest to the starting point of
        /// the ray. Intersected occluder is null if the ray does not
        /// intersect with the any of the ray occluders.</param>
        public static bool Intersects(IEnumerable<IRayOccluder> rayOccluders, LimitedRay ray,
            out Vector3? intersectionPosition, out Vector3? intersectionNormal,
            out IRayOccluder intersectedOccluder)
        {
            // Every out value is set to null first, so a call with no hits returns null for all
            // three.
            intersectionPosition = null;
            intersectionNormal = null;
            intersectedOccluder = null;

            Vector3? tempIntersectionPosition = null;
            Vector3? tempIntersectionNormal = null;

            // Intersections with shorter distance are closer, 
            // and are accepted as result.
            float bestDistance = float.MaxValue;

            // Distances are compared squared, which avoids a square root and keeps the same
            // ordering.
            float currentDistance;
            foreach (IRayOccluder rayOccluder in rayOccluders)
            {
                // Each occluder that reports a hit must also report a position, because .Value is
                // read from it without a check.
                if (rayOccluder.Intersects(ray, out tempIntersectionPosition,
                    out tempIntersectionNormal))
                {
                    currentDistance = Vector3.DistanceSquared(ray.Start,
                        tempIntersectionPosition.Value);
                    // The comparison is strict, so when two hits are equally near, the occluder
                    // seen first is kept.
                    if (currentDistance < bestDistance)
                    {
                        intersectionPosition = tempIntersectionPosition;
                        intersectionNormal = tempIntersectionNormal;
                        intersectedOccluder = rayOccluder;

                        bestDistance = currentDistance;
                    }
                }
            }

            // A position is set only when some hit beat float.MaxValue. So this is true exactly
            // when some occluder reported a hit.
            return intersectionPosition.HasValue;
        }
    }
}
