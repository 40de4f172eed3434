using System.Collections.Generic;

namespace Tools.GameTypes.GameObjects.Characters
{
    /// <summary>
    /// Maps the animation roles of a character to the clip names of its model.
    /// </summary>
    public class AnimationMapping
    {
        private List<AnimationMappingEntry> entries = new List<AnimationMappingEntry>();

        /// <summary>
        /// Gets the mapped roles.
        /// </summary>
        public List<AnimationMappingEntry> Entries
        {
            get { return this.entries; }
            set { this.entries = value; }
        }

        /// <summary>
        /// Gets the clip names of a role; a role with no entry has none.
        /// </summary>
        public IList<string> this[CharacterAnimations animation]
        {
            get
            {
                foreach (AnimationMappingEntry entry in Entries)
                {
                    if (entry.Animation == animation)
                    {
                        return entry.AnimationNames;
                    }
                }
                return new List<string>();
            }
        }
    }
}
