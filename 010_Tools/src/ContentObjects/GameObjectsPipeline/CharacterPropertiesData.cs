using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Tools.GameTypes.GameObjects.Characters;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The properties of a game object that is a character.
    /// </summary>
    public class CharacterPropertiesData
    {
        private AnimationMapping animationMapping = new AnimationMapping();
        private CharacterGameplayProperties gameplayProperties = new CharacterGameplayProperties();
        private CharacterPhysicalProperties physicalProperties = new CharacterPhysicalProperties();

        /// <summary>
        /// Gets or sets the id of the character.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the asset name of the portrait.
        /// </summary>
        public string PortraitImageName { get; set; }

        /// <summary>
        /// Gets or sets the portrait, loaded by <see cref="GameObjectData.LoadContent"/>.
        /// </summary>
        [XmlIgnore]
        public Texture2D PortraitImage { get; set; }

        /// <summary>
        /// Gets or sets the clips of the model for each animation role.
        /// </summary>
        public AnimationMapping AnimationMapping
        {
            get { return this.animationMapping; }
            set { this.animationMapping = value; }
        }

        /// <summary>
        /// Gets or sets the gameplay values the character starts with.
        /// </summary>
        public CharacterGameplayProperties GameplayProperties
        {
            get { return this.gameplayProperties; }
            set { this.gameplayProperties = value; }
        }

        /// <summary>
        /// Gets or sets the body and movement values.
        /// </summary>
        public CharacterPhysicalProperties PhysicalProperties
        {
            get { return this.physicalProperties; }
            set { this.physicalProperties = value; }
        }
    }
}
