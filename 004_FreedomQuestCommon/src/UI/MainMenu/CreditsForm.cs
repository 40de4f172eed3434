/*
 * Scrolls credit titles and names upward over a fixed background and overlay, then disables the
 * form a few seconds after scrolling ends. Derived forms call AddTitleAndName to stack text boxes
 * below the bottom edge. Each call extends usedPixels, which in turn sets how long scrolling
 * lasts. Once the form is fully opaque, OnUpdateForm moves every box up at a constant speed.
 * ResetTexts moves the boxes back down by the distance scrolled so the credits can run again. Both
 * the Back key and the timed end reset the texts and disable the form.
 */
namespace FreedomQuest.Common.UI.MainMenu
{
    using System.Collections.Generic;
    using Control;
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.UI.MainMenu;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.Core;

    /// <summary>
    /// Represents a form that displays the credits titles.
    /// </summary>
    public abstract class CreditsForm : FadeInFadeOutForm
    {
        /// <summary>
        /// Vertical space in layout pixels reserved for each title line, for each name line, and
        /// after each group; the speed below is in layout pixels per second.
        /// </summary>
        private const float titleHeight = 30;
        private const float nameHeight = 60;
        private const float pixelsBetweenTitles = 150;

        private const float pixelsPerSecond = 100;

        private float time;
        /// <summary>
        /// Total distance moved so far, kept so ResetTexts can return every box to where
        /// AddTitleAndName placed it.
        /// </summary>
        private float scrolledPixels;
        /// <summary>
        /// Height of all content added so far; each new box is placed this far below the bottom
        /// edge.
        /// </summary>
        private float usedPixels;
        private List<GraphicalTextBox> titleTextBoxes = new List<GraphicalTextBox>();
        private List<GraphicalTextBox> nameTextBoxes = new List<GraphicalTextBox>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CreditsForm"/> class.
        /// </summary>
        /// <param name="gameServices">The game services.</param>
        public CreditsForm(GameServices gameServices)
            : base(gameServices)
        {
            this.Initialize();
        }

        protected override void OnCheckForInput()
        {
            // Back ends the credits at once, restoring the start positions before the form is
            // disabled.
            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.Back))
            {
                this.ResetTexts();
                this.Enabled = false;
            }
        }

        protected override void OnUpdateForm(float elapsedTime)
        {
            // Nothing moves and the clock does not run until the fade-in has finished.
            if (this.Opacity < 1)
            {
                return;
            }

            this.time += elapsedTime;
            // Scrolling runs until TimeNeededForScroll; the next 3 seconds hold the final
            // position, and then the form resets and disables itself.
            if (this.time < this.TimeNeededForScroll)
            {
                this.scrolledPixels += elapsedTime * pixelsPerSecond;

                foreach (GraphicalTextBox textBox in this.titleTextBoxes)
                {
                    textBox.Location -= new Vector2(0, elapsedTime * pixelsPerSecond);
                }

                foreach (GraphicalTextBox textBox in this.nameTextBoxes)
                {
                    textBox.Location -= new Vector2(0, elapsedTime * pixelsPerSecond);
                }
            }
            else if (this.time >= this.TimeNeededForScroll + 3)
            {
                this.ResetTexts();
                this.Enabled= false;
            }

            // IsShowingLastTitle is true only inside that 3 second hold, with both ends excluded;
            // it is protected so derived forms can read it.
            if (this.time > this.TimeNeededForScroll &&
                this.time < this.TimeNeededForScroll + 3)
            {
                this.IsShowingLastTitle = true;
            }
            else
            {
                this.IsShowingLastTitle = false;
            }
        }

        protected bool IsShowingLastTitle { get; private set; }

        /// <summary>
        /// Adds a title and a name.
        /// </summary>
        protected void AddTitleAndName(string titleTextName, params string[] nameTextNames)
        {
            GraphicalTextBox titleTextBox = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
            titleTextBox.Anchor = AnchorStyles.None;
            titleTextBox.Color = Color.White;
            titleTextBox.Font = this.GameServices.UIServices.ContentProvider.GetFont("SmallFont");
            titleTextBox.Format.LineAlignment = TextAlignment.Near;
            titleTextBox.Format.VerticalAlignment = TextAlignment.Far;
            titleTextBox.Format.ShadowColor = Color.TransparentBlack;
            titleTextBox.IsVisible = true;
            // Starts below the 720-pixel bottom edge: with nothing added yet, the first title sits
            // at y 720.
            titleTextBox.Location = new Vector2(0, this.OriginalResolution.Height + this.usedPixels);
            titleTextBox.TextAreaSize = new Size(this.OriginalResolution.Width, (int)titleHeight);
            titleTextBox.Opacity = 1;
            // A null or empty key leaves the box without text, but the box still takes its full
            // height, so blank spacer lines are possible.
            if (!string.IsNullOrEmpty(titleTextName))
            {
                titleTextBox.Text = this.GameServices.UIServices.ContentProvider.GetText(titleTextName);
            }

            titleTextBox.ZOrder.RelativeValue = 1;
            this.Controls.Add(titleTextBox);
            this.titleTextBoxes.Add(titleTextBox);

            this.usedPixels += titleHeight;
            for (int i = 0; i < nameTextNames.Length; i++)
            {
                GraphicalTextBox nameTextBox = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
                nameTextBox.Anchor = AnchorStyles.None;
                nameTextBox.Color = Color.White;
                nameTextBox.Font = this.GameServices.UIServices.ContentProvider.GetFont("BigFont");
                nameTextBox.Format.LineAlignment = TextAlignment.Near;
                nameTextBox.Format.VerticalAlignment = TextAlignment.Far;
                nameTextBox.Format.ShadowColor = Color.TransparentBlack;
                nameTextBox.IsVisible = true;
                nameTextBox.Location = new Vector2(0, this.OriginalResolution.Height + this.usedPixels);
                nameTextBox.TextAreaSize = new Size(this.OriginalResolution.Width, (int)nameHeight);
                nameTextBox.Opacity = 1;
                if (!string.IsNullOrEmpty(nameTextNames[i]))
                {
                    nameTextBox.Text = this.GameServices.UIServices.ContentProvider.GetText(nameTextNames[i]);
                }

                nameTextBox.ZOrder.RelativeValue = 1;
                this.Controls.Add(nameTextBox);
                this.nameTextBoxes.Add(nameTextBox);

                this.usedPixels += nameHeight;
            }

            // Example: a title with two names adds 30 + 2 × 60 + 150 = 300 pixels.
            this.usedPixels += pixelsBetweenTitles;
        }

        /// <summary>
        /// Gets time needed for the credits to be scrolled.
        /// </summary>
        /// <value>The time needed for scroll.</value>
        private float TimeNeededForScroll
        {
            get
            {
                // Time to move all content plus a quarter of the screen height: with usedPixels at
                // 300 this gives (300 + 180) / 100 = 4.8 seconds.
                return (this.usedPixels + this.OriginalResolution.Height * 0.25f) / pixelsPerSecond;
            }
        }

        private void Initialize()
        {
            this.OriginalResolution = new Size(1280, 720);

            this.BackgroundImage = this.GameServices.UIServices.ContentProvider.GetImage("Main Menu/Background");

            // Create the credits overlay.
            var creditsOverlay = new GraphicalPictureBox(
                this.GameServices.GraphicsServices.SceneManager);
            creditsOverlay.Image = this.GameServices.UIServices.ContentProvider.GetImage("Main Menu/CreditsForeground");
            creditsOverlay.Anchor = AnchorStyles.Center;
            // ZOrder 2 is higher than the value 1 given to every text box.
            creditsOverlay.ZOrder.RelativeValue = 2;
            this.Controls.Add(creditsOverlay);
        }

        /// <summary>
        /// Undoes the scroll by moving each box down by scrolledPixels, then zeroes the clock and
        /// the distance. Positions and usedPixels from AddTitleAndName are left intact, so the same
        /// credits replay from the start.
        /// </summary>
        internal void ResetTexts()
        {
            foreach (GraphicalTextBox textBox in this.titleTextBoxes)
            {
                textBox.Location += new Vector2(0, this.scrolledPixels);
            }

            foreach (GraphicalTextBox textBox in this.nameTextBoxes)
            {
                textBox.Location += new Vector2(0, this.scrolledPixels);
            }

            this.time = 0;
            this.scrolledPixels = 0;
        }
    }
}
