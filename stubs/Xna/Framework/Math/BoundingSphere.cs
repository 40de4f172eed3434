// Stand-in for XNA 3.1: BoundingSphere, a sphere volume.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A sphere given by centre and radius.</summary>
    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        public ContainmentType Contains(Vector3 point)
        {
            return Vector3.DistanceSquared(point, Center) <= Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
        }

        public bool Intersects(BoundingBox box) { return box.Intersects(this); }

        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }

        /// <summary>Moves the centre by the matrix and grows the radius by its largest axis scale.</summary>
        public BoundingSphere Transform(Matrix matrix)
        {
            float scale = MathF.Max(matrix.Right.LengthSquared(), MathF.Max(matrix.Up.LengthSquared(), matrix.Backward.LengthSquared()));
            return new BoundingSphere(Vector3.Transform(Center, matrix), Radius * MathF.Sqrt(scale));
        }
    }
}
