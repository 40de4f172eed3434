/*
 * Tests rays against a sphere given in an owner's local frame. Each call moves the sphere into
 * world space with the owner's current WorldTransformation, so Owner must be set before either
 * Intersects is called.
 */
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;
using SyroZo.Physics.RayCasting;
using System;


namespace SyroZo.Physics.RayCasting
{
    public class SphereRayOccluder : IRayOccluder
    {
        #region Fields

        private BoundingSphere sphere;
        private IObject3D owner;

        #endregion

        #region Properties (Public)

        public BoundingSphere Sphere
        {
            get { return sphere; }
            set { sphere = value; }
        }

        public IObject3D Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        #endregion

        #region Methods (Public)

        public bool Intersects(LimitedRay ray)
        {
            BoundingSphere worldSphere = sphere.Transform(owner.WorldTransformation);
            return ray.Intersects(worldSphere);
        }

        public bool Intersects(LimitedRay ray, out Vector3? intersectionPosition, out Vector3? intersectionNormal)
        {
            BoundingSphere worldSphere = sphere.Transform(owner.WorldTransformation);
            if (ray.Intersects(worldSphere, out intersectionPosition))
            {
                // The hit lies on the sphere's surface, so the normalised direction from the
                // centre to the hit is the outward normal.
                intersectionNormal = Vector3.Normalize(intersectionPosition.Value - worldSphere.Center);
                return true;
            }
            else
            {
                intersectionNormal = null;
                return false;
            }
        }

        #endregion
    }
}
