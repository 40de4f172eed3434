using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.PostEffects
{
    /// <summary>
    /// The look of the bloom post effect: what is bright enough to glow, how wide the glow spreads,
    /// and how glow and scene are mixed.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>
        /// Ready-made looks: 0 is the normal look, 7 blurs the whole scene.
        /// </summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            //                Name           Threshold Blur  Bloom Base  BloomSat BaseSat
            new BloomSettings("Default",     0.35f,    3,    0.9f, 1,    1,       1),
            new BloomSettings("Soft",        0.1f,     4,    0.8f, 1,    0.9f,    1),
            new BloomSettings("Strong",      0.2f,     3,    1.6f, 0.9f, 1.2f,    1),
            new BloomSettings("Desaturated", 0.4f,     4,    1,    1,    0,       0.6f),
            new BloomSettings("Saturated",   0.3f,     3,    1.1f, 1,    2,       0.9f),
            new BloomSettings("Subtle",      0.6f,     2,    0.6f, 1,    1,       1),
            new BloomSettings("Dreamy",      0.05f,    6,    1.2f, 0.7f, 1,       0.8f),
            new BloomSettings("Blurry",      0,        8,    1,    0.1f, 1,       1),
        };

        /// <summary>
        /// Creates a look.
        /// </summary>
        public BloomSettings(string name, float bloomThreshold, float blurAmount, float bloomIntensity,
            float baseIntensity, float bloomSaturation, float baseSaturation)
        {
            Name = name;
            BloomThreshold = bloomThreshold;
            BlurAmount = blurAmount;
            BloomIntensity = bloomIntensity;
            BaseIntensity = baseIntensity;
            BloomSaturation = bloomSaturation;
            BaseSaturation = baseSaturation;
        }

        /// <summary>
        /// The name of the look.
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// The brightness (0 to 1) above which pixels glow.
        /// </summary>
        public readonly float BloomThreshold;

        /// <summary>
        /// How far the glow is blurred; must not be zero.
        /// </summary>
        public readonly float BlurAmount;

        /// <summary>
        /// How strongly the glow is added.
        /// </summary>
        public readonly float BloomIntensity;

        /// <summary>
        /// How strongly the scene itself is kept.
        /// </summary>
        public readonly float BaseIntensity;

        /// <summary>
        /// The colour saturation of the glow (0 is grey).
        /// </summary>
        public readonly float BloomSaturation;

        /// <summary>
        /// The colour saturation of the scene (0 is grey).
        /// </summary>
        public readonly float BaseSaturation;

        /// <summary>
        /// The look an amount (0 to 1) of the way from one look to another, under a new name.
        /// </summary>
        public static BloomSettings Lerp(BloomSettings settings1, BloomSettings settings2, float amount, string name)
        {
            return new BloomSettings(name,
                MathHelper.Lerp(settings1.BloomThreshold, settings2.BloomThreshold, amount),
                MathHelper.Lerp(settings1.BlurAmount, settings2.BlurAmount, amount),
                MathHelper.Lerp(settings1.BloomIntensity, settings2.BloomIntensity, amount),
                MathHelper.Lerp(settings1.BaseIntensity, settings2.BaseIntensity, amount),
                MathHelper.Lerp(settings1.BloomSaturation, settings2.BloomSaturation, amount),
                MathHelper.Lerp(settings1.BaseSaturation, settings2.BaseSaturation, amount));
        }
    }
}
