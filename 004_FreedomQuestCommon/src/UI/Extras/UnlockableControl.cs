/*
 * Draws one unlockable as a grid cell made of four layered children: a selection highlight, the
 * thumbnail or locked image, a newly-unlocked overlay, and the interaction-key prompt. Every
 * update advances a one-second sine cycle and uses it to make the highlight and overlay pulse
 * while the item is selected or newly unlocked, and to fade them out otherwise. The image is
 * chosen again on every update, so it switches to the thumbnail as soon as the unlockable reports
 * that it is unlocked. Subclasses supply only the locked image.
 */
#region Using Directives

using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;

using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.SceneManagement;
using SyroZo.ContentObjects;
using SyroZo.Utilities;
using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;

#endregion

namespace FreedomQuest.Common.UI.Extras
{
    abstract class UnlockableControl : CollectionControl
    {
        /// <summary>
        /// Assigned before Initialize runs because Initialize, and a subclass's LockedImage getter,
        /// load content through it.
        /// </summary>
        protected readonly GameServices gameServices;

        private float time;
        private float blinkValue;

        private GraphicalPictureBox image;
        private GraphicalPictureBox selection;
        private GraphicalPictureBox newlyUnlocked;
        private GraphicalTextBox selectionText;

        /// <summary>
        /// Each pulsing layer keeps its own opacity plus a 0-to-1 factor that grows for one second
        /// after the layer is switched on, so it blends into the pulse instead of jumping to it.
        /// </summary>
        private float selectedOpacity;
        private float selectedFactor;

        private float newlyUnlockedOpacity;
        private float newlyUnlockedFactor;

        /// <summary>
        /// Read during the base constructor through Initialize, before any subclass constructor
        /// body runs, so implementations must not depend on subclass fields set in their
        /// constructors.
        /// </summary>
        protected abstract ILocalizedContent<IImage> LockedImage { get; }

        protected UnlockableControl(GameServices gameServices, Unlockable unlockable)
        {
            this.gameServices = gameServices;

            // Set before Initialize because UpdateImage reads IsUnlocked and Thumbnail from it.
            this.Unlockable = unlockable;

            Initialize();
        }

        public Unlockable Unlockable { get; private set; }

        public bool IsSelected { get; set; }

        public override Size Size
        {
            get
            {
                return base.Size;
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            time += elapsedTime;

            // A sine wave with a one-second period mapped into 0..1, then squeezed into 1/3..2/3.
            // For example, the peak 1 becomes 2/3 and the trough 0 becomes 1/3.
            blinkValue = (float)(1 + Math.Sin(time * MathHelper.TwoPi)) / 2;
            blinkValue = (blinkValue + 1) / 3;

            // UpdateSelection and UpdateNewlyUnlocked both read the blinkValue computed just
            // above.
            UpdateSelection(elapsedTime);
            UpdateImage();
            UpdateNewlyUnlocked(elapsedTime);

            base.OnUpdate(elapsedTime);
        }

        private void Initialize()
        {
            selection = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            selection.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/Selection");
            // Centering each picture box on its image puts the cell's images around the control's
            // origin.
            SetImageCenter(selection);
            selection.Opacity = 0;
            selection.TintColor = new Color(255, 255, 255);
            selection.ZOrder.RelativeValue = 0;
            Children.Add(selection);

            image = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            UpdateImage();
            image.ZOrder.RelativeValue = 1;
            Children.Add(image);

            newlyUnlocked = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            newlyUnlocked.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/NewlyUnlocked");
            SetImageCenter(newlyUnlocked);
            newlyUnlocked.Opacity = 0;
            newlyUnlocked.TintColor = new Color(255, 255, 64);
            newlyUnlocked.ZOrder.RelativeValue = 2;
            Children.Add(newlyUnlocked);

            selectionText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            selectionText.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            // A null usage id asks only for the prompt text of the Interaction action.
            selectionText.Text = gameServices.UIServices.ContentProvider.GetUsageText(null, GameInputActions.Interaction);
            selectionText.Anchor = AnchorStyles.Top;
            // Together with the 40x40 text area, this centers the prompt horizontally 30 pixels
            // below the origin.
            selectionText.Location = new Vector2(-20, 30);
            selectionText.TextAreaSize = new Size(40, 40);
            selectionText.Format.LineAlignment = TextAlignment.Center;
            selectionText.Format.VerticalAlignment = TextAlignment.Center;
            selectionText.Opacity = 0;
            selectionText.ZOrder.RelativeValue = 3;
            Children.Add(selectionText);
        }

        private void UpdateSelection(float elapsedTime)
        {
            if (IsSelected == true)
            {
                // Reaches 1 after one second of selection, when the lerp lands exactly on
                // blinkValue and the highlight follows the pulse.
                selectedFactor = MathHelper.Clamp(selectedFactor + elapsedTime, 0, 1);

                selectedOpacity = (float)Misc.Lerp(selectedOpacity, blinkValue, selectedFactor);
                if (selectedOpacity > 1)
                    selectedOpacity = 1;
            }
            else
            {
                // Resetting the factor makes the next selection blend in again from the current
                // opacity.
                selectedFactor = 0;

                // Fades at one unit per second, so even the pulse's 2/3 peak is gone in under a
                // second.
                selectedOpacity -= elapsedTime;
                if (selectedOpacity < 0)
                    selectedOpacity = 0;
            }

            // The highlight frame is drawn at half the prompt's opacity, so it peaks at 1/3.
            selection.Opacity = selectedOpacity / 2;
            selectionText.Opacity = selectedOpacity;
        }

        private void UpdateImage()
        {
            // Runs every update, so an item unlocked while the screen is open shows its thumbnail
            // on the next frame.
            if (Unlockable.IsUnlocked == true)
                image.Image = Unlockable.Thumbnail;
            else
                image.Image = LockedImage;

            // Recentered each time because the thumbnail and the locked image can differ in size.
            SetImageCenter(image);
        }

        private void SetImageCenter(GraphicalPictureBox pictureBox)
        {
            pictureBox.Center = new Vector2(pictureBox.Image.Value.Size.Width / 2, pictureBox.Image.Value.Size.Height / 2);
        }

        private void UpdateNewlyUnlocked(float elapsedTime)
        {
            if (Unlockable.IsNewlyUnlocked == true)
            {
                newlyUnlockedFactor = MathHelper.Clamp(newlyUnlockedFactor + elapsedTime, 0, 1);

                // The pulse is halved for this overlay, so it swings between 1/6 and 1/3 once
                // fully blended.
                newlyUnlockedOpacity = (float)Misc.Lerp(newlyUnlockedOpacity, blinkValue * 0.5f, newlyUnlockedFactor);
                if (newlyUnlockedOpacity > 1)
                    newlyUnlockedOpacity = 1;
            }
            else
            {
                newlyUnlockedFactor = 0;

                newlyUnlockedOpacity -= elapsedTime;
                if (newlyUnlockedOpacity < 0)
                    newlyUnlockedOpacity = 0;
            }

            newlyUnlocked.Opacity = newlyUnlockedOpacity;
        }
    }
}
