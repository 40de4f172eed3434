using System.Linq;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Defines the categories of sounds that can be played.
    /// </summary>
    public enum AudioCategories
    {
        /// <summary>
        /// Sounds like background or environemnt
        /// </summary>
        Music,
        /// <summary>
        /// Sounds like Foley, items hitting the ground, weapons
        /// </summary>
        Effect,
        /// <summary>
        /// Sounds from human voices
        /// </summary>
        Speech,
        /// <summary>
        /// Sounds from menu elements
        /// </summary>
        UI
    }
}
