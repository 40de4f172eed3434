// Stand-in for XNA 3.1: Vector4, a 4D vector.
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>A vector with four components.</summary>
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float value) { X = Y = Z = W = value; }
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 value, float w) { X = value.X; Y = value.Y; Z = value.Z; W = w; }

        public static Vector4 operator *(Vector4 value, float scale) { return new Vector4(value.X * scale, value.Y * scale, value.Z * scale, value.W * scale); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector4 && this == (Vector4)obj; }
        /// <summary>
        /// Seeded per process by HashCode.Combine, so it differs between runs, unlike XNA's summed
        /// component hashes.
        /// </summary>
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z, W); }
    }
}
