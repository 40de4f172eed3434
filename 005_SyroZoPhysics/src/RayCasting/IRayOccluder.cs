using System;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// Interface for an object which can be ray castet.
    /// </summary>
    public interface IRayOccluder
    {
        /// <summary>
        /// Determines if there is a (limited) ray intersection.
        /// </summary>
        /// <param name="ray">The ray.</param>
        /// <returns>true if the ray collides; false otherwise.</returns>
        Boolean Intersects(LimitedRay ray);
        
        /// <summary>
        /// Determines if and where there is a (limited) ray intersection.
        /// </summary>
        /// <param name="ray">The ray.</param>
        /// <param name="intersectionPosition">The intersection position.</param>
        /// <param name="intersectionNormal">The intersection normal.</param>
        /// <returns>true if the ray collides; false otherwise.</returns>
        Boolean Intersects(LimitedRay ray, out Vector3? intersectionPosition, out Vector3? intersectionNormal);
    }
}
