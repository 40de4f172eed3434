using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.ParticleSystem;
using SyroZo.Utilities.ContentManagement;

namespace Tools.ContentObjects.ParticleObjectsPipeline
{
    /// <summary>
    /// The definition of a particle system: the look of its particles and its emitters.
    /// </summary>
    public class ParticleObjectData
    {
        private List<ParticleEmitterNodeData> emitterNodes = new List<ParticleEmitterNodeData>();

        /// <summary>
        /// Gets or sets the asset name of the particle texture.
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// Gets or sets the particle texture, loaded by <see cref="LoadContent"/>.
        /// </summary>
        [XmlIgnore]
        public Texture2D Texture { get; set; }

        /// <summary>
        /// Gets or sets how the particles blend with the scene.
        /// </summary>
        public ParticleBlendingType BlendingMode { get; set; }

        /// <summary>
        /// Gets the emitters.
        /// </summary>
        public List<ParticleEmitterNodeData> EmitterNodes
        {
            get { return this.emitterNodes; }
            set { this.emitterNodes = value; }
        }

        /// <summary>
        /// Loads the texture the definition names.
        /// </summary>
        public void LoadContent(IContentManager content)
        {
            if (!string.IsNullOrEmpty(TextureName))
            {
                Texture = content.Load<Texture2D>(TextureName);
            }
        }
    }
}
