/*
 * Approximates a box centred on the origin with the given half extents by a compound whose
 * children are all SphereCollisionShape instances. The constructor fills the box with spheres
 * whose radius is the smallest half extent. It then adds eight corner spheres of half that radius
 * and, for boxes not stretched along any axis, eight more of a quarter radius, bringing the
 * rounded hull closer to the real corners. Ray casts don't use the spheres; they test the box
 * surface directly.
 */
#region Using directives

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.Physics.RayCasting;

#endregion

namespace SyroZo.Physics.CollisionShapes
{
    /// <summary>
    /// A collision shape that is composed of spheres.
    /// </summary>
    public class EstimatedBoxShape : CompoundCollisionShape
    {
        #region Fields

        /// <summary>
        /// Half the box size on each axis in the shape's local frame; it is the only state needed
        /// to rebuild the children, which Clone relies on.
        /// </summary>
        private Vector3 halfExtents;
        #endregion

        #region Construction

        public EstimatedBoxShape(Vector3 halfExtents)
        {
            this.halfExtents = halfExtents;
            GenerateChilds();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds a new instance from the half extents, so the clone generates its own sphere
        /// children instead of sharing them.
        /// </summary>
        public override CollisionShape Clone()
        {
            return new EstimatedBoxShape(halfExtents);
        }

        /// <summary>
        /// The box is taken at the origin with no transform applied, so the ray must already be in
        /// the shape's local space.
        /// </summary>
        public override bool Intersects(LimitedRay ray, out Nullable<Vector3> intersectionPosition, out Nullable<Vector3> intersectionNormal)
        {
            const float COMP = 0.01f;
            BoundingBox bounds = new BoundingBox(-halfExtents, halfExtents);
            Nullable<bool> fastResult = ray.Intersects(bounds, out intersectionPosition);
            if (fastResult.Value)
            {
                // Dividing by the half extents maps the hit onto the unit cube, so a point on a
                // face has that coordinate at +1 or −1. Example: half extents (2,1,1) and hit (2,
                // 0.3, −0.5) give (1, 0.3, −0.5), so |X − 1| = 0 and +X is kept as the normal.
                Vector3 position = Vector3.Divide(intersectionPosition.Value, halfExtents);
                // Among +X, −X, +Y, −Y and +Z, a later face replaces the normal only when its
                // coordinate is strictly closer to ±1, so ties keep the earlier face.
                float minDif = Math.Abs(position.X - 1);
                intersectionNormal = new Vector3(1, 0, 0);
                float difference = minDif;
                //right
                float dif = Math.Abs(position.X + 1);
                if (dif < difference)
                {
                    intersectionNormal = new Vector3(-1, 0, 0);
                    difference = dif;
                }

                //top
                dif = Math.Abs(position.Y - 1);
                if (dif < difference)
                {
                    intersectionNormal = new Vector3(0, 1, 0);
                    difference = dif;
                }
                //bottom
                dif = Math.Abs(position.Y + 1);
                if (dif < difference)
                {
                    intersectionNormal = new Vector3(0, -1, 0);
                    difference = dif;
                }
                //back
                dif = Math.Abs(position.Z - 1);
                if (dif < difference)
                {
                    intersectionNormal = new Vector3(0, 0, 1);
                    difference = dif;
                }
                //front
                dif = Math.Abs(position.Z + 1);
                if (position.Z <= -1 + COMP)
                {
                    intersectionNormal = new Vector3(0, 0, -1);
                    difference = dif;
                }
                return true;
            }
            // Both outputs are set to null on a miss because out parameters must be assigned on
            // every path.
            intersectionPosition = null;
            intersectionNormal = null;
            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Example: half extents (2,1,1) give radius 1, and FillBox places spheres at (−1,0,0) and
        /// (1,0,0). Corner spheres of radius 0.5 follow. Because 2 is not more than 2 × 1, the box
        /// is not stretched, so radius 0.25 corner spheres are added too.
        /// </summary>
        private void GenerateChilds()
        {
            // The smallest half extent is used so that no fill sphere is wider than the box's
            // thinnest side.
            float radius = halfExtents.X;
            if (halfExtents.Y < radius)
            {
                radius = halfExtents.Y;
            }
            if (halfExtents.Z < radius)
            {
                radius = halfExtents.Z;
            }
            FillBox(radius, radius);
            AddEdgeSpheres(radius / 2);
            if (!IsStreched(radius))
            {
                AddEdgeSpheres(radius / 4);
            }
        }

        /// <summary>
        /// True when any half extent exceeds twice the smallest; half extents (3,1,1) give true
        /// because 3 &gt; 2.
        /// </summary>
        private bool IsStreched(float minHalfExtent)
        {
            return (halfExtents.X > minHalfExtent * 2) || (halfExtents.Y > minHalfExtent * 2) || (halfExtents.Z > minHalfExtent * 2);
        }

        /// <summary>
        /// The spheres form a regular grid. On each axis the first centre is one radius in from the
        /// negative face, and the step is the full extent divided by the count. Example: half
        /// extent 3 and radius 1 give count 3 and centres at −2, 0 and 2, which touch both faces.
        /// </summary>
        private void FillBox(float radius, float spacing)
        {
            int spheresOnX = GetSpheresInAxis(halfExtents.X, radius, spacing);
            int spheresOnY = GetSpheresInAxis(halfExtents.Y, radius, spacing);
            int spheresOnZ = GetSpheresInAxis(halfExtents.Z, radius, spacing);
            for (int i = 0; i < spheresOnX; i++)
            {
                for (int j = 0; j < spheresOnY; j++)
                {
                    for (int k = 0; k < spheresOnZ; k++)
                    {
                        float x = -halfExtents.X + radius + i * (halfExtents.X * 2 / spheresOnX);
                        float y = -halfExtents.Y + radius + j * (halfExtents.Y * 2 / spheresOnY);
                        float z = -halfExtents.Z + radius + k * (halfExtents.Z * 2 / spheresOnZ);
                        SphereCollisionShape sphere = new SphereCollisionShape(radius, true);
                        AddChildShape(sphere, Matrix.CreateTranslation(x, y, z));
                    }
                }
            }
        }

        /// <summary>
        /// Counts how many spacing steps fit, rounding up. Space 3 with spacing 1 counts 3, 2 and 1
        /// and returns 3, and space 2.5 also returns 3. Zero or negative space returns 0, which
        /// leaves FillBox with no spheres on that axis.
        /// </summary>
        private int GetSpheresInAxis(float space, float radius, float spacing)
        {
            int count = 0;
            for (float i = space; i > 0; i -= spacing)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// Places one sphere in each of the eight corners, inset by its own radius so it touches
        /// the three faces that meet there. The first four are on the +Y side and the last four on
        /// the −Y side.
        /// </summary>
        private void AddEdgeSpheres(float radius)
        {
            SphereCollisionShape sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    halfExtents.X - radius,
                                    halfExtents.Y - radius,
                                    -halfExtents.Z + radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    -halfExtents.X + radius,
                                    halfExtents.Y - radius,
                                    -halfExtents.Z + radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    halfExtents.X - radius,
                                    halfExtents.Y - radius,
                                    halfExtents.Z - radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    -halfExtents.X + radius,
                                    halfExtents.Y - radius,
                                    halfExtents.Z - radius));
            //bottom
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    halfExtents.X - radius,
                                    -halfExtents.Y + radius,
                                    -halfExtents.Z + radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    -halfExtents.X + radius,
                                    -halfExtents.Y + radius,
                                    -halfExtents.Z + radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    halfExtents.X - radius,
                                    -halfExtents.Y + radius,
                                    halfExtents.Z - radius));
            sphere = new SphereCollisionShape(radius, true);
            AddChildShape(sphere, Matrix.CreateTranslation(
                                    -halfExtents.X + radius,
                                    -halfExtents.Y + radius,
                                    halfExtents.Z - radius));
        }

        #endregion
    }
}
