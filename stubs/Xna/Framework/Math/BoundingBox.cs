// Stand-in for XNA 3.1: BoundingBox, an axis-aligned box.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    /// <summary>An axis-aligned box from Min to Max.</summary>
    public struct BoundingBox
    {
        public Vector3 Min;
        public Vector3 Max;

        public BoundingBox(Vector3 min, Vector3 max) { Min = min; Max = max; }

        public ContainmentType Contains(Vector3 point)
        {
            return point.X >= Min.X && point.X <= Max.X && point.Y >= Min.Y && point.Y <= Max.Y && point.Z >= Min.Z && point.Z <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        public ContainmentType Contains(BoundingBox box)
        {
            if (!Intersects(box))
                return ContainmentType.Disjoint;
            return box.Min.X >= Min.X && box.Max.X <= Max.X && box.Min.Y >= Min.Y && box.Max.Y <= Max.Y && box.Min.Z >= Min.Z && box.Max.Z <= Max.Z
                ? ContainmentType.Contains : ContainmentType.Intersects;
        }

        public bool Intersects(BoundingBox box)
        {
            return Max.X >= box.Min.X && Min.X <= box.Max.X && Max.Y >= box.Min.Y && Min.Y <= box.Max.Y && Max.Z >= box.Min.Z && Min.Z <= box.Max.Z;
        }

        /// <summary>True when the point of the box closest to the sphere's centre lies within the radius.</summary>
        public bool Intersects(BoundingSphere sphere)
        {
            Vector3 closest;
            Vector3.Max(ref Min, ref sphere.Center, out closest);
            Vector3.Min(ref Max, ref closest, out closest);
            return Vector3.DistanceSquared(closest, sphere.Center) <= sphere.Radius * sphere.Radius;
        }

        /// <summary>Writes the 8 corners: the Max.Z face (top-left, top-right, bottom-right, bottom-left), then the Min.Z face in the same order.</summary>
        public void GetCorners(Vector3[] corners)
        {
            for (int i = 0; i < 8; i++)
            {
                int j = i & 3;
                corners[i] = new Vector3(j == 0 || j == 3 ? Min.X : Max.X, j < 2 ? Max.Y : Min.Y, i < 4 ? Max.Z : Min.Z);
            }
        }

        /// <summary>The smallest box holding every point; throws when there is none.</summary>
        public static BoundingBox CreateFromPoints(IEnumerable<Vector3> points)
        {
            BoundingBox box = new BoundingBox(new Vector3(float.MaxValue), new Vector3(float.MinValue));
            bool any = false;
            foreach (Vector3 point in points)
            {
                Vector3 p = point;
                Vector3.Min(ref box.Min, ref p, out box.Min);
                Vector3.Max(ref box.Max, ref p, out box.Max);
                any = true;
            }
            if (!any)
                throw new ArgumentException("No points given.", "points");
            return box;
        }

        public static BoundingBox CreateMerged(BoundingBox original, BoundingBox additional)
        {
            BoundingBox box;
            Vector3.Min(ref original.Min, ref additional.Min, out box.Min);
            Vector3.Max(ref original.Max, ref additional.Max, out box.Max);
            return box;
        }
    }
}
