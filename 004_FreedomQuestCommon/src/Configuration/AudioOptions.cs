using System.Collections.Generic;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Defines the different options related to the audio.
    /// </summary>
    public class AudioOptions
    {
        /// <summary>
        /// The default master volume is half of full volume. The category defaults below apply on
        /// top of it.
        /// </summary>
        float masterVolume = 0.5f;
        Dictionary<AudioCategories, float> volumes = new Dictionary<AudioCategories, float>();

        /// <summary>
        /// Every category gets a default here, so lookups by category key never throw for a missing
        /// key. Speech is loudest, so dialogue stays audible over music and effects.
        /// </summary>
        public AudioOptions()
        {
            volumes[AudioCategories.Effect] = 0.8f;
            volumes[AudioCategories.Music] = 0.8f;
            volumes[AudioCategories.Speech] = 1f;
            volumes[AudioCategories.UI] = 0.5f;
        }

        /// <summary>
        /// Gets or sets the master volume.
        /// </summary>
        public float MasterVolume
        {
            get
            {
                return masterVolume;
            }
            set
            {
                this.masterVolume = value;
            }
        }

        /// <summary>
        /// Gets the different volumes for the categories.
        /// </summary>
        public IDictionary<AudioCategories, float> Volumes
        {
            get
            {
                return volumes;
            }
        }
    }
}
