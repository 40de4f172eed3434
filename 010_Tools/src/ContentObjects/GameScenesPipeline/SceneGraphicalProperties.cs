using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// The fog and ambient light of a scene.
    /// </summary>
    public class SceneGraphicalProperties
    {
        /// <summary>
        /// Gets or sets whether the scene has fog.
        /// </summary>
        public bool FogEnabled { get; set; }

        /// <summary>
        /// Gets or sets the fog color.
        /// </summary>
        [XmlIgnore]
        public Color FogColor { get; set; }

        /// <summary>
        /// Gets or sets the fog color as red, green and blue from 0 to 1, as a file gives it.
        /// </summary>
        [XmlElement("FogColor")]
        public Vector3 FogColorValue
        {
            get { return FogColor.ToVector3(); }
            set { FogColor = new Color(value); }
        }

        /// <summary>
        /// Gets or sets the distance where the fog starts.
        /// </summary>
        public float FogStart { get; set; }

        /// <summary>
        /// Gets or sets the distance where the fog is full.
        /// </summary>
        public float FogEnd { get; set; }

        /// <summary>
        /// Gets or sets the ambient light color.
        /// </summary>
        [XmlIgnore]
        public Color AmbientLight { get; set; }

        /// <summary>
        /// Gets or sets the ambient light color as red, green and blue from 0 to 1, as a file
        /// gives it.
        /// </summary>
        [XmlElement("AmbientLight")]
        public Vector3 AmbientLightValue
        {
            get { return AmbientLight.ToVector3(); }
            set { AmbientLight = new Color(value); }
        }
    }
}
