/*
 * Plays a timed banner announcing that several awards were unlocked at once. The constructor
 * builds a background image, MaxAwards thumbnail slots and a title line, all shifted so the
 * control's origin sits at the banner's horizontal center. Show copies the awards, spreads their
 * slots evenly across the banner and restarts an eight-second countdown. Each OnUpdate then moves
 * through four phases keyed on the time left: fade in with a sound cue, blink the title while
 * locked icons fade out, fade the real thumbnails in, and finally fade the whole banner out.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Unlockables;

using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace FreedomQuest.Common.UI.Extras
{
    class MultipleAwardsUnlockedControl : CollectionControl
    {
        #region Constants

        public const int MaxAwards = 5;

        /// <summary>
        /// Length of the whole animation in seconds; OnUpdate's phase limits 7, 5.5 and 1 are
        /// measured down from this value.
        /// </summary>
        const float maxVisibleTime = 8;

        /// <summary>
        /// Horizontal band, in background-image pixels, that the thumbnails are spread across; Show
        /// divides its width of 836 evenly among the awards.
        /// </summary>
        const float thumbnailsY = -56;
        const float thumbnailStartX = 19;
        const float thumbnailEndX = 855;
        #endregion

        #region Fields

        private GameServices gameServices;

        private Size size;

        private float visibleTime;
        /// <summary>
        /// Set in the first update after Show so the cue plays once per Show, not once per frame.
        /// </summary>
        bool soundPlayed;

        private GraphicalPictureBox[] thumbnailPictureBoxs = new GraphicalPictureBox[MaxAwards];
        private GraphicalTextBox titleTextBox;

        private ILocalizedContent<string> awardUnlockedString;

        private ILocalizedContent<IImage> lockedAwardIcon;

        #endregion

        /// <summary>
        /// Copy of the awards being shown; OnUpdate indexes the thumbnail slots by this list, so it
        /// works for at most MaxAwards entries.
        /// </summary>
        List<Award> awards = new List<Award>();

        public MultipleAwardsUnlockedControl(GameServices gameServices)
        {
            this.gameServices = gameServices;

            Initialize();
        }

        public override Size Size
        {
            get { return size; }
        }

        public void Show(List<Award> awards)
        {
            this.awards.Clear();
            this.awards.AddRange(awards);

            float width = thumbnailEndX - thumbnailStartX;
            // Each award gets an equal share of the band. For example, two awards give 418 pixels
            // each, so slot 0 is centered at 209 and slot 1 at 627, before the -31 and half-width
            // shifts.
            float icondWidth = width / this.awards.Count;

            for (int i = 0; i < MaxAwards; i++)
            {
                if (i < this.awards.Count)
                {
                    // Slots start with the locked icon and switch to the real thumbnails only in
                    // the third phase of OnUpdate.
                    thumbnailPictureBoxs[i].Image = lockedAwardIcon;
                    thumbnailPictureBoxs[i].Opacity = 0;
                    // Location is set directly here, so the half-width shift applied in Initialize
                    // has to be repeated.
                    thumbnailPictureBoxs[i].Location = new Vector2((-31 - size.Width / 2) + (i + 0.5f) * icondWidth, thumbnailsY);
                }
                else
                {
                    // Unused slots are only hidden; their earlier image and location are left in
                    // place.
                    thumbnailPictureBoxs[i].Opacity = 0;
                }
            }

            titleTextBox.Text = awardUnlockedString;
            titleTextBox.Opacity = 0;

            // Restarts the countdown that drives every phase in OnUpdate.
            visibleTime = maxVisibleTime;
            soundPlayed = false;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // The countdown keeps falling after the animation ends; the last branch then clamps
            // the banner's opacity at 0.
            visibleTime -= elapsedTime;

            // First second, visibleTime 8 down to 7: the banner fades in, for example reaching
            // opacity 0.5 at 7.5.
            if (visibleTime >= maxVisibleTime - 1)
            {
                if (soundPlayed == false)
                {
                    soundPlayed = true;
                    gameServices.AudioServices.AudioManager.PlayCue("UI - Award Unlocked");
                }
                Opacity = MathHelper.Clamp(maxVisibleTime - visibleTime, 0, 1);
            }
            else if (visibleTime >= 5.5)
            {
                // |sin(2πt)| pulses every half second, so the title blinks three times while
                // visibleTime falls from 7 to 5.5.
                titleTextBox.Opacity = (float)Math.Abs(Math.Sin((maxVisibleTime - 1 - visibleTime) * MathHelper.TwoPi));
                // Stays clamped at 1 until visibleTime reaches 6.5, then falls to 0 at 5.5, fading
                // the locked icons out.
                float thumbnailOpacity = MathHelper.Clamp(visibleTime - 5.5f, 0, 1);

                for (int i = 0; i < awards.Count; i++)
                {
                    thumbnailPictureBoxs[i].Opacity = thumbnailOpacity;
                }

                Opacity = 1;
            }
            else if (visibleTime >= 1)
            {
                // Rises by one per second from 0 at 5.5 and is not clamped, so it passes 1 at 4.5.
                titleTextBox.Opacity = (5.5f - visibleTime);

                for (int i = 0; i < awards.Count; i++)
                {
                    // The locked icons are replaced by each award's real thumbnail, which then
                    // fades in at the same rate as the title.
                    thumbnailPictureBoxs[i].Image = awards[i].Thumbnail;
                    thumbnailPictureBoxs[i].Opacity = 5.5f - visibleTime;
                }
            }
            else
            {
                // Last second: the banner fades from 1 to 0 and stays at 0 once the countdown goes
                // negative.
                Opacity = MathHelper.Clamp(visibleTime, 0, 1);
            }

            base.OnUpdate(elapsedTime);
        }

        private void Initialize()
        {
            GraphicalPictureBox pictureBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            pictureBox.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/MultipleAwardsUnlocked");
            pictureBox.ZOrder.RelativeValue = 0;
            Children.Add(pictureBox);
            // The background image's size becomes the control's Size and the reference for
            // centering every child.
            size = pictureBox.Image.Value.Size;

            for (int i = 0; i < MaxAwards; i++)
            {
                thumbnailPictureBoxs[i] = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
                thumbnailPictureBoxs[i].Location = new Vector2(0, thumbnailsY);
                thumbnailPictureBoxs[i].ZOrder.RelativeValue = 1;

                Children.Add(thumbnailPictureBoxs[i]);
            }

            titleTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            titleTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            titleTextBox.Color = Color.White;
            titleTextBox.Location = new Vector2(218, 58);
            titleTextBox.TextAreaSize = new Size(440, 39);
            titleTextBox.Format.LineAlignment = TextAlignment.Center;
            titleTextBox.Format.VerticalAlignment = TextAlignment.Center;
            titleTextBox.Format.ShadowColor = Color.TransparentBlack;
            titleTextBox.ZOrder.RelativeValue = 1;
            Children.Add(titleTextBox);

            foreach (CollectionControlChild child in Children)
            {
                // Moves every child left by half the background width so that Location refers to
                // the banner's center.
                child.Location -= new Vector2(size.Width / 2, 0);
            }

            // The banner stays invisible until Show and OnUpdate fade it in.
            Opacity = 0;

            awardUnlockedString = gameServices.UIServices.ContentProvider.GetText("UI_Extras_MultipleAwardsUnlocked");

            lockedAwardIcon = gameServices.UIServices.ContentProvider.GetImage("Extras/LockedAwardIcon");
        }
    }
}
