namespace FreedomQuest.Common.UI.Extras
{
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.Unlockables;
    using SyroZo.UI;
    using SyroZo.UI.Localization;

    /// <summary>
    /// Represents a control that displays an award.
    /// </summary>
    internal class AwardControl : UnlockableControl
    {
        private Award award;
        private ILocalizedContent<IImage> lockedImage;

        /// <summary>
        /// Initializes a new instance of the <see cref="AwardControl"/> class.
        /// </summary>
        /// <param name="gameServices">The game services.</param>
        /// <param name="award">The award.</param>
        public AwardControl(GameServices gameServices, Award award)
            : base(gameServices, award)
        {
            // The award is kept here as well as being passed to the base class.
            this.award = award;
        }

        /// <summary>
        /// Gets the image the control can display if the unlockable item is locked.
        /// </summary>
        protected override ILocalizedContent<IImage> LockedImage
        {
            get
            {
                // The locked image is loaded on first use and then reused for the life of the
                // control.
                if (this.lockedImage == null)
                {
                    this.lockedImage = this.gameServices.UIServices.ContentProvider.GetImage("Extras/LockedAwardThumbnail");
                }

                return this.lockedImage;
            }
        }
    }
}
