using Microsoft.Xna.Framework.Graphics;

namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// A point light that follows a bone.
    /// </summary>
    public class AttachedLight : AttachedObject
    {
        /// <summary>
        /// Gets or sets the light color.
        /// </summary>
        public Color Color { get; set; } = Color.White;

        /// <summary>
        /// Gets or sets the light range in world units.
        /// </summary>
        public float Range { get; set; } = 10f;

        /// <summary>
        /// Gets or sets the full intensity of the light.
        /// </summary>
        public float Intensity { get; set; } = 1f;

        /// <summary>
        /// Gets or sets whether the light casts shadows.
        /// </summary>
        public bool ShadowCastingEnabled { get; set; }
    }
}
