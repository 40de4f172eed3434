/*
 * Holds a triangle's three corners and values precomputed from them, and answers geometric
 * queries: ray-segment hits, containment in boxes or volumes, nearest edge point, facing and
 * transformed copies. Every way of setting corners except the parameterless constructor calls
 * UpdateInternals, so the cached edges, dot products and normal match the corners. The normal
 * follows the order A, B, C as the normalised cross product of AB and AC.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;

namespace SyroZo.Physics.RayCasting
{
    public class Triangle
    {
        #region Fields

        /// <summary>
        /// Below this threshold the ray is treated as parallel to the triangle's plane.
        /// </summary>
        private const float smallNumber = 0.00000001f;

        Vector3 pointA;
        Vector3 pointB;
        Vector3 pointC;

        Vector3 normal;

        /// <summary>
        /// u and v are the edges A to B and A to C, and n is their unnormalised cross product. uu,
        /// uv, vv and D are the dot products and the determinant reused by the inside test.
        /// </summary>
        Vector3 u, v, n;
        float uu, uv, vv, D;

        #endregion

        #region Initialization

        /// <summary>
        /// All corners and cached values stay zero, so Intersects returns false until the points
        /// are set.
        /// </summary>
        public Triangle()
        {
        }

        public Triangle(Vector3 pointA, Vector3 pointB, Vector3 pointC)
        {
            this.pointA = pointA;
            this.pointB = pointB;
            this.pointC = pointC;

            UpdateInternals();
        }

        public Triangle(Triangle triangle)
        {
            this.pointA = triangle.pointA;
            this.pointB = triangle.pointB;
            this.pointC = triangle.pointC;

            UpdateInternals();
        }

        #endregion

        #region Properties

        public Vector3 PointA
        {
            get { return pointA; }
            set
            {
                this.pointA = value;
                UpdateInternals();
            }
        }

        public Vector3 PointB
        {
            get { return pointB; }
            set
            {
                this.pointB = value;
                UpdateInternals();
            }
        }

        public Vector3 PointC
        {
            get { return pointC; }
            set
            {
                this.pointC = value;
                UpdateInternals();
            }
        }

        public Vector3 Center
        {
            get { return (pointA + pointB + pointC) / 3; }
        }

        public Plane Plane
        {
            get { return new Plane(pointA, pointB, pointC); }
        }

        public Vector3 Normal
        {
            get { return normal; }
        }

        #endregion

        #region Methods

        public void SetPoints(Vector3 a, Vector3 b, Vector3 c)
        {
            this.pointA = a;
            this.pointB = b;
            this.pointC = c;

            UpdateInternals();
        }

        /// <summary>
        /// Swapping A and B reverses the winding, which negates the normal.
        /// </summary>
        public void FlipFacing()
        {
            Vector3 aux = pointA;
            this.pointA = pointB;
            this.pointB = aux;

            UpdateInternals();
        }

        public bool IsCompletelyInsideBoundingVolume(IBoundingVolume boundingVolume)
        {
            if (boundingVolume.Intersects(pointA) &&
                boundingVolume.Intersects(pointB) &&
                boundingVolume.Intersects(pointC))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Points on the box's surface count as inside, since only Disjoint is rejected.
        /// </summary>
        public bool IsCompletelyInsideBox(BoundingBox box)
        {
            if ((box.Contains(pointA) != ContainmentType.Disjoint) &&
                (box.Contains(pointB) != ContainmentType.Disjoint) &&
                (box.Contains(pointC) != ContainmentType.Disjoint))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns true only when all three corners lie strictly beyond the same face of the box. A
        /// false result does not prove overlap, since a triangle can pass a box's corner
        /// diagonally.
        /// </summary>
        public bool IsCompletelyOutsideFast(ref BoundingBox box)
        {
            Vector3 max = box.Max;
            Vector3 min = box.Min;

            if (pointA.X > max.X && pointB.X > max.X && pointC.X > max.X)
                return true;
            else if (pointA.X < min.X && pointB.X < min.X && pointC.X < min.X)
                return true;
            else if (pointA.Y > max.Y && pointB.Y > max.Y && pointC.Y > max.Y)
                return true;
            else if (pointA.Y < min.Y && pointB.Y < min.Y && pointC.Y < min.Y)
                return true;
            else if (pointA.Z > max.Z && pointB.Z > max.Z && pointC.Z > max.Z)
                return true;
            else if (pointA.Z < min.Z && pointB.Z < min.Z && pointC.Z < min.Z)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Only the three edges are searched, so for a point above the interior the result lies on
        /// the boundary rather than on the face.
        /// </summary>
        public Vector3 GetClosestPointOnTriangle(Vector3 point)
        {
            Vector3 a = LimitedRay.GetNewInstance(pointA, pointB).GetClosestPoint(point);
            Vector3 b = LimitedRay.GetNewInstance(pointB, pointC).GetClosestPoint(point);
            Vector3 c = LimitedRay.GetNewInstance(pointC, pointA).GetClosestPoint(point);

            float aDist = Vector3.Distance(a, point);
            float bDist = Vector3.Distance(b, point);
            float cDist = Vector3.Distance(c, point);

            if (aDist < bDist && aDist < cDist)
                return a;
            else if (!(aDist < bDist) && bDist < cDist)
                return b;
            else
                return c;
        }

        public bool Intersects(LimitedRay ray, out Nullable<Vector3> intersectionPoint)
        {
            return Intersects(ray.Start, ray.Vector, out intersectionPoint);
        }

        /// <summary>
        /// rayVector spans the whole segment, so a hit must lie at a fraction r between 0 and 1
        /// along it. Both faces are hit, since the sign of b is not checked.
        /// </summary>
        public bool Intersects(Vector3 rayStart, Vector3 rayVector, out Nullable<Vector3> intersectionPoint)
        {
            intersectionPoint = null;

            if (normal == Vector3.Zero)
                return false;

            Vector3 w0 = rayStart - pointA;
            float a = -Vector3.Dot(n, w0);
            float b = Vector3.Dot(n, rayVector);

            if (Math.Abs(b) < smallNumber)
            {
                if (a == 0)
                    return false; // The ray lies in the plane of the triangle
                else
                    return false;
            }


            // For example, A(0,0,0), B(1,0,0) and C(0,1,0) give n = (0,0,1). A start of
            // (0.25,0.25,1) with vector (0,0,-2) gives a = -1, b = -2, r = 0.5 and a hit at
            // (0.25,0.25,0).
            float r = a / b;
            if (r < 0.0)
                return false;
            if (r > 1.0f)
                return false; // The ray is too short to reach the triangle's plane

            Vector3 intersection = rayStart + r * rayVector;

            // Checks whether the intersectionPoint is inside the triangle
            Vector3 w = intersection - pointA;

            float wu = Vector3.Dot(w, u);
            float wv = Vector3.Dot(w, v);

            // s and t are the hit's weights along u and v. In the example, uu = vv = 1, uv = 0, D
            // = -1 and wu = wv = 0.25 give s = t = 0.25, and s + t = 0.5 keeps the hit inside.
            float s = (uv * wv - vv * wu) / D;
            if (s < 0.0 || s > 1.0)
                return false;

            float t = (uv * wu - uu * wv) / D;
            if (t < 0.0 || (s + t) > 1.0)
                return false; // The intersection point is outside the triangle

            intersectionPoint = intersection;
            return true;
        }

        public bool IsFrontFacing(Vector3 lookDirection)
        {
            // A look direction against the normal, or at right angles to it, counts as seeing the
            // front.
            return Vector3.Dot(normal, lookDirection) <= 0;
        }

        public Triangle GetTransformed(Matrix transformation)
        {
            Vector3 a = Vector3.Transform(pointA, transformation);
            Vector3 b = Vector3.Transform(pointB, transformation);
            Vector3 c = Vector3.Transform(pointC, transformation);

            return new Triangle(a, b, c);
        }

        #endregion

        /// <summary>
        /// This must run after any corner change, because Intersects and Normal read only these
        /// cached values.
        /// </summary>
        private void UpdateInternals()
        {
            u = pointB - pointA;
            v = pointC - pointA;
            uu = Vector3.Dot(u, u);
            uv = Vector3.Dot(u, v);
            vv = Vector3.Dot(v, v);
            D = uv * uv - uu * vv;

            normal = Vector3.Normalize(Vector3.Cross(u, v));
            n = Vector3.Cross(u, v);
        }
    }
}
