using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// A point light that follows a bone.
    /// </summary>
    public class AttachedLight : AttachedObject
    {
        private Color color = Color.White;
        private float range = 10f;
        private float intensity = 1f;

        /// <summary>
        /// Gets or sets the light color.
        /// </summary>
        [XmlIgnore]
        public Color Color
        {
            get { return this.color; }
            set { this.color = value; }
        }

        /// <summary>
        /// Gets or sets the light color as red, green and blue from 0 to 1, as a file gives it.
        /// </summary>
        [XmlElement("Color")]
        public Vector3 ColorValue
        {
            get { return Color.ToVector3(); }
            set { Color = new Color(value); }
        }

        /// <summary>
        /// Gets or sets the light range in world units.
        /// </summary>
        public float Range
        {
            get { return this.range; }
            set { this.range = value; }
        }

        /// <summary>
        /// Gets or sets the full intensity of the light.
        /// </summary>
        public float Intensity
        {
            get { return this.intensity; }
            set { this.intensity = value; }
        }

        /// <summary>
        /// Gets or sets whether the light casts shadows.
        /// </summary>
        public bool ShadowCastingEnabled { get; set; }
    }
}
