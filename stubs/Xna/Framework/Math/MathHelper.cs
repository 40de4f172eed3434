// Stand-in for XNA 3.1: MathHelper, float constants and scalar helpers.
namespace Microsoft.Xna.Framework
{
    /// <summary>Common float math.</summary>
    public static class MathHelper
    {
        public const float Pi = (float)System.Math.PI;
        public const float TwoPi = (float)(System.Math.PI * 2);
        public const float PiOver2 = (float)(System.Math.PI / 2);
        public const float PiOver4 = (float)(System.Math.PI / 4);

        public static float Clamp(float value, float min, float max) { return value > max ? max : value < min ? min : value; }
        public static float Lerp(float value1, float value2, float amount) { return value1 + (value2 - value1) * amount; }
        /// <summary>Cubic ease between the values; amount is clamped to 0..1.</summary>
        public static float SmoothStep(float value1, float value2, float amount)
        {
            float t = Clamp(amount, 0f, 1f);
            return Lerp(value1, value2, t * t * (3f - 2f * t));
        }
    }
}
