using System;
using Microsoft.Xna.Framework;

using SyroZo.Utilities.Core;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;

using SyroZo.UI;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.UI.Extras
{
    /// <summary>
    /// A form used for examining an artwork or award.
    /// </summary>
    internal class UnlockableExamineForm : FadeInFadeOutForm
    {
        #region References

        /// <summary>
        /// The game services that can be used by the game.
        /// </summary>
        private GameServices gameServices;

        #endregion

        /// <summary>
        /// The artwork.
        /// </summary>
        private Unlockable unlockable;

        /// <summary>
        /// The picture box used for artwork image.
        /// </summary>
        private GraphicalPictureBox unlockableImage;

        /// <summary>
        /// The picture box used for lock sign.
        /// </summary>
        private GraphicalPictureBox lockSign;

        /// <summary>
        /// The control that displays award descriptions.
        /// </summary>
        private AwardDescriptionControl descriptionControl;

        /// <summary>
        /// The control that displays the left and right arrows.
        /// </summary>
        private ArrowControl arrowControl;

        /// <summary>
        /// The index of the unlockable in the list of unlockables.
        /// </summary>
        private int unlockableIndex;

        /// <summary>
        /// This will be called when the form is created.
        /// </summary>
        /// <param name="gameServices">The game services that can be used by the game.</param>
        public UnlockableExamineForm(GameServices gameServices)
            : base(gameServices)
        {
            // This must be assigned before Initialize, which reads content and the scene manager
            // through it.
            this.gameServices = gameServices;

            // Initializes the form.
            this.Initialize();
        }

        /// <summary>
        /// Gets or sets the artwork to view.
        /// </summary>
        public Unlockable Unlockable
        {
            get
            {
                return this.unlockable;
            }
            set
            {
                // The comparison is by reference. OnUpdateForm reassigns the unlockable every
                // frame, so this early return keeps the index search and arrow reset from running
                // while the arrow index stays the same.
                if (this.unlockable == value)
                {
                    // Does nothing.
                    return;
                }

                // Sets the artwork.
                this.unlockable = value;

                // Updates the unlockable index.
                this.UpdateUnlockableIndex();
            }
        }

        /// <summary>
        /// This will be called when updating the form.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time since the last frame.</param>
        protected override void OnUpdateForm(float elapsedTime)
        {
            // Checks whether to update the unlockable.
            if (this.unlockable != null)
            {
                // Checks whether the unlockable is an artwork.
                if (this.unlockable is Artwork)
                {
                    // Updates the unlockable using the artwork in the artwork manager.
                    this.Unlockable = this.gameServices.UnlockablesManager.Artworks[
                        this.arrowControl.CurrentIndex];
                }
                else if (this.unlockable is Award)
                {
                    // Updates the unlockable using the award in the unlockables manager.
                    this.Unlockable = this.gameServices.UnlockablesManager.Awards[
                        this.arrowControl.CurrentIndex];
                }
                else
                {
                    // This is reached only for an Unlockable that is neither Artwork nor Award.
                    // Each frame the arrow control's CurrentIndex picks the item shown, so arrows
                    // drive the selection.
                    throw new ApplicationException("");
                }
            }

            // Update the UI.
            this.UpdateUI();
        }

        /// <summary>
        /// This will be called when checking whether the user have pressed a key.
        /// </summary>
        protected override void OnCheckForInput()
        {
            // Checks whether the user indicated going back.
            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Back))
            {
                // Disables this form.
                this.Enabled = false;

                // Clears the unlockable.
                this.unlockable = null;
            }
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        private void Initialize()
        {
            // Sets the original resolution.
            this.OriginalResolution = new Size(1280, 720);

            // Creates the background.
            GraphicalPictureBox background = new GraphicalPictureBox(
                this.gameServices.GraphicsServices.SceneManager);
            background.Image = this.gameServices.UIServices.ContentProvider.GetImage(
                "Extras/Background");
            background.Anchor = AnchorStyles.Top;
            // The relative Z values 0..4 stack background, image, lock, description and arrows.
            // The lock at 2 draws over the image.
            background.ZOrder.RelativeValue = 0;
            this.Controls.Add(background);

            // Creates the unlockable image
            this.unlockableImage = new GraphicalPictureBox(
                this.gameServices.GraphicsServices.SceneManager);
            this.unlockableImage.Anchor = AnchorStyles.Top;
            this.unlockableImage.ZOrder.RelativeValue = 1;
            this.Controls.Add(this.unlockableImage);

            // Creates the lock sign.
            this.lockSign = new GraphicalPictureBox(
                this.gameServices.GraphicsServices.SceneManager);
            this.lockSign.Image = this.gameServices.UIServices.ContentProvider.GetImage(
                "Extras/Lock");
            this.lockSign.Anchor = AnchorStyles.Top;
            this.lockSign.ZOrder.RelativeValue = 2;
            this.Controls.Add(this.lockSign);

            // Creates the award description control.
            this.descriptionControl = new AwardDescriptionControl(this.gameServices);
            // This is a fixed position in the 1280x720 layout set as OriginalResolution.
            this.descriptionControl.Location = new Vector2(254.0f, 550.0f);
            this.descriptionControl.Anchor = AnchorStyles.Top;
            this.descriptionControl.ZOrder.RelativeValue = 3;
            this.Controls.Add(this.descriptionControl);

            // Creates the arrow control.
            this.arrowControl = new ArrowControl(this.gameServices);
            this.arrowControl.Anchor = AnchorStyles.Top;
            this.arrowControl.ZOrder.RelativeValue = 4;
            this.Controls.Add(this.arrowControl);
        }

        /// <summary>
        /// Updates the UI according to the unlockable.
        /// </summary>
        private void UpdateUI()
        {
            // Checks whether the an unlockable exists.
            if (this.unlockable == null)
            {
                return;
            }

            // Checks whether the unlockable is unlocked.
            if (this.unlockable.IsUnlocked)
            {
                // Viewing an unlocked item clears its newly-unlocked flag. Locked items keep
                // theirs.
                this.unlockable.IsNewlyUnlocked = false;

                // Hides the lock sign and displays the unlockable image.
                this.lockSign.IsVisible = false;
                this.unlockableImage.IsVisible = true;

                // Checks whether the unlockable is an artwork.
                if (this.unlockable is Artwork)
                {
                    // Updates the UI for artwork.
                    this.UpdateUIForArtwork(this.unlockable as Artwork);
                }
                else if (this.unlockable is Award)
                {
                    // Updates the UI for award.
                    this.UpdateUIForAward(this.unlockable as Award);
                }
                else
                {
                    throw new ApplicationException("Invalid unlockable type");
                }
            }
            else
            {
                // Shows the lock sign and hides the unlockable image.
                this.lockSign.IsVisible = true;
                // For locked items the image is hidden but its previous Image is not replaced. The
                // type-specific update still runs, so a locked award still shows its description.
                this.unlockableImage.IsVisible = false;

                // Checks whether the unlockable is an artwork.
                if (this.unlockable is Artwork)
                {
                    // Updates the UI for artwork.
                    this.UpdateUIForArtwork(this.unlockable as Artwork);
                }
                else if (this.unlockable is Award)
                {
                    // Updates the UI for award.
                    this.UpdateUIForAward(this.unlockable as Award);
                }
                else
                {
                    throw new ApplicationException("Invalid unlockable type");
                }
            }
        }

        /// <summary>
        /// Updates the UI for an artwork.
        /// </summary>
        /// <param name="artwork">The artwork.</param>
        private void UpdateUIForArtwork(Artwork artwork)
        {
            // Hides the description control.
            this.descriptionControl.IsVisible = false;

            // Check whether the artwork is unlocked.
            if (artwork.IsUnlocked)
            {
                // Updates to the picture box to show the artworks image.
                this.unlockableImage.Image = artwork.Image;
            }
        }

        /// <summary>
        /// Updates the UI for an award.
        /// </summary>
        /// <param name="award">The award.</param>
        private void UpdateUIForAward(Award award)
        {
            // Shows the description control.
            this.descriptionControl.IsVisible = true;

            // Updates the description control.
            this.descriptionControl.Award = award;

            // Check whether the award is unlocked.
            if (award.IsUnlocked)
            {
                // Updates to the picture box to show the award's image.
                this.unlockableImage.Image = award.Image;
            }
        }

        /// <summary>
        /// Updates the unlockable index according to the unlockable.
        /// </summary>
        private void UpdateUnlockableIndex()
        {
            if (this.unlockable == null)
            {
                // The arrow control is left untouched when the unlockable is null, and it keeps
                // its last range and index.
                this.unlockableIndex = -1;
                return;
            }

            // Checks whether the unlockable is an artwork.
            if (this.Unlockable is Artwork)
            {
                // Set the center of the artwork.
                this.unlockableImage.Center = new Vector2(0.0f, 0.0f);

                // Finds the index of the artwork in the artworks.
                for (int i = 0; i < gameServices.UnlockablesManager.Artworks.Count; i++)
                {
                    // Matching is by ID, not by reference, so a different object with the same ID
                    // still finds its slot.
                    if (gameServices.UnlockablesManager.Artworks[i].ID == this.Unlockable.ID)
                    {
                        // Sets the index.
                        this.unlockableIndex = i;

                        // Updates the arrow control.
                        this.arrowControl.CurrentIndex = i;
                        this.arrowControl.MinIndex = 0;
                        // The arrows allow indices 0..15, so the artworks list needs at least 16
                        // entries. Otherwise OnUpdateForm indexing Artworks[CurrentIndex] throws.
                        this.arrowControl.MaxIndex = 15;

                        // Terminates the function.
                        return;
                    }
                }

                // Throws an exception.
                throw new ApplicationException("The given artwork isn't in unlockables.");
            }
            else if (this.Unlockable is Award)
            {
                // Set the center of the award.
                this.unlockableImage.Center = new Vector2(0.0f, 50.0f);

                // Finds the index of the award in the awards.
                for (int i = 0; i < gameServices.UnlockablesManager.Awards.Count; i++)
                {
                    if (gameServices.UnlockablesManager.Awards[i].ID == this.Unlockable.ID)
                    {
                        // Sets the index.
                        this.unlockableIndex = i;

                        // Updates the arrow control.
                        this.arrowControl.CurrentIndex = i;
                        this.arrowControl.MinIndex = 0;
                        // The arrows allow indices 0..7, so the awards list needs at least 8
                        // entries for OnUpdateForm's lookup.
                        this.arrowControl.MaxIndex = 7;

                        // Terminates the function.
                        return;
                    }
                }

                // Throws an exception.
                throw new ApplicationException("The given award isn't in unlockables.");
            }
            else
            {
                throw new ApplicationException("Invalid unlockable type.");
            }
        }
    }
}
