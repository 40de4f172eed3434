namespace FreedomQuest.Common.Unlockables
{
    using System;

    /// <summary>
    /// Event arguments for the AwardUnlocked event.
    /// </summary>
    public class AwardUnlockedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AwardUnlockedEventArgs"/> class.
        /// </summary>
        /// <param name="award">The award.</param>
        public AwardUnlockedEventArgs(Award award)
        {
            // Set once here. The setter is private, so handlers see the award that raised the
            // event.
            this.Award = award;
        }

        /// <summary>
        /// Gets the award.
        /// </summary>
        public Award Award { get; private set; }
    }
}
