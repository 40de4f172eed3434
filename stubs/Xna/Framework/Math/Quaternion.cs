// Stand-in for XNA 3.1: Quaternion, a rotation (Multiply(a, b) is the product a * b).
using System;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>A quaternion; products and division are handed on to System.Numerics.Quaternion.</summary>
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Quaternion(Vector3 vectorPart, float scalarPart) { X = vectorPart.X; Y = vectorPart.Y; Z = vectorPart.Z; W = scalarPart; }

        public static Quaternion Identity { get { return new Quaternion(0, 0, 0, 1); } }

        public float Length() { return MathF.Sqrt(X * X + Y * Y + Z * Z + W * W); }
        public void Normalize()
        {
            float inv = 1f / Length();
            X *= inv; Y *= inv; Z *= inv; W *= inv;
        }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) { return From(N.Quaternion.CreateFromAxisAngle(axis.ToNumerics(), angle)); }
        /// <summary>quaternion1 times the inverse of quaternion2.</summary>
        public static Quaternion Divide(Quaternion quaternion1, Quaternion quaternion2) { return From(N.Quaternion.Divide(quaternion1.ToNumerics(), quaternion2.ToNumerics())); }
        public static void Multiply(ref Quaternion quaternion1, ref Quaternion quaternion2, out Quaternion result)
        {
            result = From(N.Quaternion.Multiply(quaternion1.ToNumerics(), quaternion2.ToNumerics()));
        }

        public static Quaternion operator +(Quaternion a, Quaternion b) { return new Quaternion(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Quaternion operator -(Quaternion a, Quaternion b) { return new Quaternion(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        /// <summary>
        /// Only scaling by a float is defined here. XNA also has a Quaternion * Quaternion
        /// operator, which this stub offers only as Multiply.
        /// </summary>
        public static Quaternion operator *(Quaternion value, float scale) { return new Quaternion(value.X * scale, value.Y * scale, value.Z * scale, value.W * scale); }

        internal N.Quaternion ToNumerics() { return new N.Quaternion(X, Y, Z, W); }
        internal static Quaternion From(N.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }
    }
}
