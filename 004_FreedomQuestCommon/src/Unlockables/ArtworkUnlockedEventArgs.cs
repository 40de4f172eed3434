using System;

namespace FreedomQuest.Common.Unlockables
{
    /// <summary>
    /// Carries the artwork that was just unlocked to event handlers.
    /// </summary>
    public class ArtworkUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ArtworkUnlockedEventArgs.
        /// </summary>
        public ArtworkUnlockedEventArgs(Artwork artwork)
        {
            this.Artwork = artwork;
        }

        #region Properties

        public Artwork Artwork { get; private set; }

        #endregion
    }
}
