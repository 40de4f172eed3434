using System.Collections.Generic;

namespace Tools.GameTypes.GameObjects.Characters
{
    /// <summary>
    /// The clips of a model that play one animation role.
    /// </summary>
    public class AnimationMappingEntry
    {
        private List<string> animationNames = new List<string>();

        /// <summary>
        /// Gets or sets the animation role.
        /// </summary>
        public CharacterAnimations Animation { get; set; }

        /// <summary>
        /// Gets the names of the model's clips for the role.
        /// </summary>
        public List<string> AnimationNames
        {
            get { return this.animationNames; }
            set { this.animationNames = value; }
        }
    }
}
