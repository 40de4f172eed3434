/*
 * Builds a pop-up that appears when an artwork is unlocked, made of a background image, a count of
 * unlocked artworks, a fixed localized caption and the artwork's thumbnail. Show fills in the
 * thumbnail and the count and sets a visibility timer to 4, in the same units as elapsedTime.
 * OnUpdate raises the opacity each frame while the timer is positive and lowers it after the timer
 * runs out, so the pop-up fades in, holds and fades out. The control starts at zero opacity.
 */
using System.Globalization;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Localization;
using FreedomQuest.Common.Unlockables;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Common.UI.Extras
{
    /// <summary>
    /// Message to display in the Artwork unlocked form
    /// </summary>
    class ArtworkUnlockedControl : CollectionControl
    {
        GameServices gameServices;
        /// <summary>
        /// Taken from the background image in Initialize, so the control is exactly the size of
        /// that image.
        /// </summary>
        SyroZo.Utilities.Core.Size size;
        GraphicalTextBox numberOfUnlockedTextBox;
        GraphicalPictureBox artworkThumbnail;
        /// <summary>
        /// Counts down by elapsed time. While positive the control fades in or holds, and at zero
        /// or below it fades out.
        /// </summary>
        float visibleTime;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gameServices">Game Services</param>
        public ArtworkUnlockedControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        /// <summary>
        /// Retrieves the Size of the Control
        /// </summary>
        public override SyroZo.Utilities.Core.Size Size
        {
            get { return size; }
        }

        /// <summary>
        /// Shows the unlocked artwork and the number of unlocked artworks.
        /// </summary>
        public void Show(Artwork artwork)
        {
            artworkThumbnail.Image = artwork.Thumbnail;
            // Every artwork the unlockables manager lists is counted, whether unlocked or not.
            int numberOfUnlocked = 0;
            int numberOfArtworks = 0;
            foreach (Artwork item in gameServices.UnlockablesManager.Artworks)
            {
                if (item.IsUnlocked)
                {
                    numberOfUnlocked++;
                }
                numberOfArtworks++;
            }
            // Example: 3 unlocked out of 12 gives "3/12". Invariant culture keeps the digits the
            // same on every locale, and the string is wrapped as non-localized text.
            string numbersText = numberOfUnlocked.ToString(CultureInfo.InvariantCulture)
                + "/" + numberOfArtworks.ToString(CultureInfo.InvariantCulture);
            numberOfUnlockedTextBox.Text = new NonLocalizedText(numbersText);
            // Resetting the timer here also restarts the hold when a second unlock arrives while
            // the first is still showing.
            visibleTime = 4;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            visibleTime -= elapsedTime;
            // Opacity moves by elapsedTime per update, so a full fade between 0 and 1 takes one
            // unit of elapsed time. Any limit on its range is left to the Opacity property.
            if (visibleTime > 0)
            {
                Opacity += elapsedTime;
            }
            else
            {
                Opacity -= elapsedTime;
            }
            base.OnUpdate(elapsedTime);
        }

        private void Initialize()
        {
            // Starting at zero keeps the pop-up hidden until the first Show.
            Opacity = 0;
            GraphicalPictureBox background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/ArtworkUnlocked");
            // Relative z-order values 0 to 3 stack the background, count, caption and thumbnail
            // from back to front.
            background.ZOrder.RelativeValue = 0;
            Children.Add(background);
            size = background.Image.Value.Size;

            numberOfUnlockedTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            numberOfUnlockedTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            numberOfUnlockedTextBox.Color = Color.White;
            numberOfUnlockedTextBox.Location = new Vector2(174, 34);
            numberOfUnlockedTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size(122, 39);
            numberOfUnlockedTextBox.Format.LineAlignment = TextAlignment.Center;
            numberOfUnlockedTextBox.Format.VerticalAlignment = TextAlignment.Center;
            numberOfUnlockedTextBox.Format.ShadowColor = Color.TransparentBlack;
            numberOfUnlockedTextBox.ZOrder.RelativeValue = 1;
            Children.Add(numberOfUnlockedTextBox);

            GraphicalTextBox unlockedTexTBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            unlockedTexTBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            unlockedTexTBox.Text = gameServices.UIServices.ContentProvider.GetText("UI_Extras_ArtworkUnlocked");
            unlockedTexTBox.Color = Color.White;
            unlockedTexTBox.Location = new Vector2(44, 93);
            unlockedTexTBox.TextAreaSize = new SyroZo.Utilities.Core.Size(253, 40);
            unlockedTexTBox.Format.LineAlignment = TextAlignment.Near;
            unlockedTexTBox.Format.VerticalAlignment = TextAlignment.Center;
            unlockedTexTBox.Format.ShadowColor = Color.TransparentBlack;
            unlockedTexTBox.ZOrder.RelativeValue = 2;
            Children.Add(unlockedTexTBox);

            artworkThumbnail = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            // The negative Y places the thumbnail partly above the top edge of the background.
            artworkThumbnail.Location = new Vector2(44, -25);
            artworkThumbnail.ZOrder.RelativeValue = 3;
            Children.Add(artworkThumbnail);
        }
    }
}
