// Stand-in for XNA 3.1: Vector2, a 2D vector.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A vector with two components.</summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float value) { X = Y = value; }
        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(); } }

        public float Length() { return MathF.Sqrt(X * X + Y * Y); }
        public static Vector2 Lerp(Vector2 value1, Vector2 value2, float amount) { return value1 + (value2 - value1) * amount; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 value) { return new Vector2(-value.X, -value.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 value, float scale) { return new Vector2(value.X * scale, value.Y * scale); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        /// <summary>
        /// HashCode.Combine is seeded per process, so this hash differs between runs, unlike XNA,
        /// which sums the component hashes.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
    }
}
