/*
 * Shows an eight-second pop-up announcing an unlocked award, driven entirely by a countdown that
 * Show resets. During the first second the audio cue plays once and the whole control fades in.
 * The next 1.5 seconds flash the locked icon and the "award unlocked" text three times. After that
 * the award's own thumbnail and description fade in while the title brightens, until the last
 * second, when the control fades out. Initialize builds the child boxes in the background image's
 * coordinates, then shifts them so x = 0 is the background's horizontal centre.
 */
using System;
using FreedomQuest.Common.Services;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.UI.Localization;
using FreedomQuest.Common.Unlockables;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.UI.Extras
{
    class AnAwardUnlockedControl : CollectionControl
    {
        #region Attributes

        /// <summary>
        /// Total display time in seconds. Each phase in OnUpdate is measured down from this value.
        /// </summary>
        private const float maxVisibleTime = 8;

        private GameServices gameServices;
        /// <summary>
        /// Taken from the background image. It is reported as Size and used to centre the children.
        /// </summary>
        private SyroZo.Utilities.Core.Size size;

        private Award award;
        private float visibleTime;
        /// <summary>
        /// Lets the cue play only once per Show, even though the first phase spans many frames.
        /// </summary>
        private bool soundPlayed = false;

        #region GraphicalControls

        private GraphicalPictureBox ThumbnailPictureBox;
        private GraphicalTextBox titleTextBox;
        private GraphicalTextBox descriptionTextBox;
        
        #endregion

        #region UI Contents

        /// <summary>
        /// Both localized items are fetched in Initialize and reused by every Show.
        /// </summary>
        ILocalizedContent<String> awardUnlockedString;
        ILocalizedContent<IImage> lockedAwardIcon;
        #endregion

        #endregion

        #region Constructors

        public AnAwardUnlockedControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            this.Initialize();
        }
        
        #endregion

        #region Properties

        public override Size Size
        {
            get { return this.size; }
        }

        #endregion

        #region Operations

        public void Show(Award award)
        {
            // Every Show restarts from the locked icon and the generic text, with the full
            // countdown.
            this.award = award;
            this.ThumbnailPictureBox.Image = this.lockedAwardIcon;
            this.ThumbnailPictureBox.Opacity = 0;

            this.titleTextBox.Text = award.Title;
            this.titleTextBox.Opacity = 0.30f;

            this.descriptionTextBox.Text = this.awardUnlockedString;
            this.descriptionTextBox.Opacity = 0;
            this.visibleTime = maxVisibleTime;
            this.soundPlayed = false;
        }

        #endregion

        #region Overriden Behaviors

        protected override void OnUpdate(float elapsedTime)
        {
            this.visibleTime -= elapsedTime;
            // Phase 1 (countdown from 8 to 7): opacity rises as elapsed time, so at a countdown of
            // 7.5 the control is at 0.5.
            if (this.visibleTime >= (maxVisibleTime - 1f))
            {
                if (soundPlayed == false)
                {
                    this.soundPlayed = true;
                    this.gameServices.AudioServices.AudioManager.PlayCue("UI - Award Unlocked");
                }
                this.Opacity = MathHelper.Clamp(maxVisibleTime - this.visibleTime, 0f, 1f);
            }
            else if (this.visibleTime >= (maxVisibleTime - 1f - 0.5f * 3))
            {
                // Phase 2 (countdown from 7 to 5.5): |sin(2πt)| with t = 7 − countdown has a
                // period of 0.5 s, which gives three pulses. At t = 0.25 the opacity is 1, and at
                // t = 0.5 it is 0.
                float opacity = (float)Math.Abs(Math.Sin((maxVisibleTime - 1 - this.visibleTime) * Math.PI * 2));
                this.descriptionTextBox.Opacity = opacity;
                this.ThumbnailPictureBox.Opacity = opacity;
                this.Opacity = 1;
            }
            else if (this.visibleTime >= 1f)
            {
                // Phase 3 (countdown from 5.5 to 1): the title gains opacity by elapsed seconds
                // per frame, starting from 0.30. The real thumbnail and description replace the
                // placeholders, and their opacity is 5.5 − countdown, which is not clamped here.
                this.titleTextBox.Opacity += elapsedTime;
                this.ThumbnailPictureBox.Image = this.award.Thumbnail;
                this.ThumbnailPictureBox.Opacity = (maxVisibleTime - 1f - 0.5f * 3 - this.visibleTime);
                this.descriptionTextBox.Text = this.award.Description;
                this.descriptionTextBox.Opacity = (maxVisibleTime - 1f - 0.5f * 3 - this.visibleTime);
            }
            else
            {
                // Phase 4 (last second): opacity follows the remaining time. Once the countdown
                // passes zero it stays clamped at 0, and this is also the state before the first
                // Show.
                this.Opacity = MathHelper.Clamp(this.visibleTime, 0f, 1f);
            }

            base.OnUpdate(elapsedTime);
        }

        #endregion

        #region Helper Methods

        private void Initialize()
        {
			SceneManager sceneManager = this.gameServices.GraphicsServices.SceneManager;

            GraphicalPictureBox backgroundPictureBox = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            backgroundPictureBox.Image
                = this.gameServices.UIServices.ContentProvider.GetImage("Extras/AwardUnlocked");
            backgroundPictureBox.ZOrder.RelativeValue = 0;
            this.Children.Add(backgroundPictureBox);
            // Reading the image's size here requires the background image content to be resolved
            // during Initialize.
            this.size = backgroundPictureBox.Image.Value.Size;

            this.ThumbnailPictureBox = new GraphicalPictureBox(sceneManager);
            // Child locations are pixel offsets from the background's top-left corner, before the
            // centring shift below.
            this.ThumbnailPictureBox.Location = new Vector2(336,43);
            this.ThumbnailPictureBox.ZOrder.RelativeValue = 1;
            this.Children.Add(this.ThumbnailPictureBox);

            this.titleTextBox = new GraphicalTextBox(sceneManager);
            this.titleTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.titleTextBox.Color = Color.White;
            this.titleTextBox.Location = new Vector2(239, 151);
            this.titleTextBox.TextAreaSize = new Size(293,44);
            this.titleTextBox.Format.LineAlignment = TextAlignment.Near;
            this.titleTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.titleTextBox.Format.ShadowColor = Color.TransparentBlack;
            this.titleTextBox.ZOrder.RelativeValue = 1;
            this.Children.Add(this.titleTextBox);

            this.descriptionTextBox = new GraphicalTextBox(sceneManager);
            this.descriptionTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.descriptionTextBox.Color = Color.White;
            this.descriptionTextBox.Location = new Vector2(31, 200);
            this.descriptionTextBox.TextAreaSize = new Size(709,63);
            this.descriptionTextBox.Format.LineAlignment = TextAlignment.Near;
            this.descriptionTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.descriptionTextBox.Format.ShadowColor = Color.TransparentBlack;
            this.descriptionTextBox.ZOrder.RelativeValue = 1;
            this.Children.Add(this.descriptionTextBox);

            // Shifts every child left by half the background width, so the control's origin sits
            // at the top centre of the background.
            foreach (CollectionControlChild child in this.Children)
            {
                child.Location -= new Vector2(this.size.Width/2,0);
            }

            // Hidden until Show starts the countdown.
            this.Opacity = 0;

            this.awardUnlockedString = this.gameServices.UIServices.ContentProvider.GetText("UI_Extras_AwardUnlocked");
            this.lockedAwardIcon = this.gameServices.UIServices.ContentProvider.GetImage("Extras/LockedAwardIcon");
        }
        #endregion
    }
}
