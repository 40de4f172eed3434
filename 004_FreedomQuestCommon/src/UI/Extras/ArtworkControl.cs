/*
 * Shows one artwork entry in the extras gallery, reusing the unlockable control's selection,
 * thumbnail and newly-unlocked visuals and supplying only the image drawn while the artwork is
 * still locked.
 */
#region Using Directives


using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Services;

using SyroZo.UI.Localization;
using SyroZo.UI;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace FreedomQuest.Common.UI.Extras
{
    class ArtworkControl : UnlockableControl
    {
        private Artwork artwork;

        private ILocalizedContent<IImage> lockedImage;

        public ArtworkControl(GameServices gameServices, Artwork artwork)
            : base(gameServices, artwork)
        {
            this.artwork = artwork;
        }

        protected override ILocalizedContent<IImage> LockedImage
        {
            get
            {
                // The base constructor already reads this property during its own initialization,
                // before this class's constructor body runs; it still works because it uses only
                // the base's gameServices field and loads the image on first use.
                if (lockedImage == null)
                    lockedImage = gameServices.UIServices.ContentProvider.GetImage("Extras/LockedArtworkThumbnail");

                return lockedImage;
            }
        }
    }
}
