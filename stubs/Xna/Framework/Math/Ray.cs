// Stand-in for XNA 3.1: Ray, a half-line from Position along Direction.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A ray. Intersects returns t with the hit at Position + t * Direction (0 when starting inside), or null on a miss.</summary>
    public struct Ray
    {
        public Vector3 Position;
        public Vector3 Direction;

        public Ray(Vector3 position, Vector3 direction) { Position = position; Direction = direction; }

        public float? Intersects(BoundingBox box)
        {
            float tMin = 0f, tMax = float.MaxValue;
            if (!Slab(Position.X, Direction.X, box.Min.X, box.Max.X, ref tMin, ref tMax)
                || !Slab(Position.Y, Direction.Y, box.Min.Y, box.Max.Y, ref tMin, ref tMax)
                || !Slab(Position.Z, Direction.Z, box.Min.Z, box.Max.Z, ref tMin, ref tMax))
                return null;
            return tMin;
        }

        private static bool Slab(float position, float direction, float min, float max, ref float tMin, ref float tMax)
        {
            // Only an exactly zero component counts as parallel in this stub; XNA treats
            // components below 1e-6 as parallel.
            if (direction == 0f)
                return position >= min && position <= max;
            float t1 = (min - position) / direction, t2 = (max - position) / direction;
            tMin = MathF.Max(tMin, MathF.Min(t1, t2));
            tMax = MathF.Min(tMax, MathF.Max(t1, t2));
            return tMin <= tMax;
        }

        public float? Intersects(BoundingSphere sphere)
        {
            Vector3 offset = Position - sphere.Center;
            float c = offset.LengthSquared() - sphere.Radius * sphere.Radius;
            if (c <= 0f)
                return 0f;
            float a = Direction.LengthSquared(), b = Vector3.Dot(offset, Direction);
            float discriminant = b * b - a * c;
            if (b >= 0f || discriminant < 0f)
                return null;
            return (-b - MathF.Sqrt(discriminant)) / a;
        }
    }
}
