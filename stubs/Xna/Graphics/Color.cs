// Stand-in for XNA 3.1: Color, a packed 32-bit RGBA color (lives in Graphics in XNA 3.1).
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A color of four bytes packed into one 32-bit value (A in the high byte, then R, G, B).</summary>
    public struct Color
    {
        /// <summary>
        /// Private here, whereas XNA's Color exposes this value as PackedValue; this stub has no
        /// such property.
        /// </summary>
        private uint packedValue;

        public Color(byte r, byte g, byte b, byte a) { packedValue = ((uint)a << 24) | ((uint)r << 16) | ((uint)g << 8) | b; }
        public Color(byte r, byte g, byte b) : this(r, g, b, 255) { }
        /// <summary>Channels 0..1 are clamped and rounded to bytes; alpha is 255.</summary>
        public Color(Vector3 vector) : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), 255) { }
        public Color(Vector4 vector) : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), ToByte(vector.W)) { }

        public byte R { get { return (byte)(packedValue >> 16); } }
        public byte G { get { return (byte)(packedValue >> 8); } }
        public byte B { get { return (byte)packedValue; } }
        public byte A { get { return (byte)(packedValue >> 24); } }

        public Vector3 ToVector3() { return new Vector3(R / 255f, G / 255f, B / 255f); }
        public Vector4 ToVector4() { return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f); }

        /// <summary>Linear blend of each channel, rounded.</summary>
        public static Color Lerp(Color value1, Color value2, float amount)
        {
            return new Color(Lerp(value1.R, value2.R, amount), Lerp(value1.G, value2.G, amount),
                Lerp(value1.B, value2.B, amount), Lerp(value1.A, value2.A, amount));
        }

        public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Red { get { return new Color(255, 0, 0); } }
        public static Color Green { get { return new Color(0, 128, 0); } }
        public static Color Blue { get { return new Color(0, 0, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color LightGray { get { return new Color(211, 211, 211); } }
        public static Color Orange { get { return new Color(255, 165, 0); } }
        public static Color Violet { get { return new Color(238, 130, 238); } }

        public static bool operator ==(Color a, Color b) { return a.packedValue == b.packedValue; }
        public static bool operator !=(Color a, Color b) { return a.packedValue != b.packedValue; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return packedValue.GetHashCode(); }

        private static byte ToByte(float value) { return (byte)MathF.Round(Math.Clamp(value, 0f, 1f) * 255f); }
        private static byte Lerp(byte a, byte b, float amount) { return (byte)Math.Clamp(MathF.Round(a + (b - a) * amount), 0f, 255f); }
    }
}
