namespace FreedomQuest.Common.UI
{
    using Control;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.Core;
    using Services;
    using System;
    using UI.Localization;

    /// <summary>Presents a fading form as the user interface.</summary>
    public abstract class FadeInFadeOutForm : Form
    {
        /// <summary>The number of seconds it takes the form to fade in or out.</summary>
        private float fadeDuration = 0.5f;

        /// <summary>The form background color image, it is visible if background image is not provided.</summary>
        private GraphicalPictureBox background;

        /// <summary>The text box with the 'back'-text.</summary>
        private GraphicalTextBox backTextBox;

        /// <summary>Initializes a new instance of the FadeInFadeOutForm class.</summary>
        /// <param name="gameServices">The game services to use in the game.</param>
        public FadeInFadeOutForm(GameServices gameServices)
        {
            this.GameServices = gameServices;

            // Initialize runs inside the base constructor, before any derived constructor body, so
            // it can only rely on the game services set just above.
            this.Initialize();
        }

        /// <summary>Gets the game services used by the game.</summary>
        protected GameServices GameServices { get; private set; }

        /// <summary>Gets or sets whether the form should be enabled or not.</summary>
        public bool Enabled { get; set; }

        /// <summary>Gets or sets the duration of a fade, both in and out, measured in seconds.</summary>
        /// <remarks>Set the duration to be at least 0.1 second to make it look okay.</remarks>
        protected float FadeDuration
        {
            get
            {
                return this.fadeDuration;
            }

            set
            {
                // To avoid division with zero, check first
                if (value < 0.1f)
                {
                    // The duration divides the elapsed time in the update, so it is held at 0.1 or
                    // more to avoid dividing by zero.
                    value = 0.1f;
                }

                this.fadeDuration = value;
            }
        }

        /// <summary>Gets or sets the background image, may be null.</summary>
        public ILocalizedContent<IImage> BackgroundImage
        {
            get
            {
                return this.background.Image;
            }

            protected set
            {
                this.background.Image = value;
            }
        }

        /// <summary>Gets or sets the text to show to indicate 'back'.</summary>
        public ILocalizedContent<String> BackText
        {
            get
            {
                return this.backTextBox.Text;
            }

            set
            {
                this.backTextBox.Text = value;
            }
        }

        #region Methods

        /// <summary>Update the form. Use this method to change the data being presented.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Update visibility, either fade in or out
            if (this.Enabled)
            {
                // The opacity step is elapsed time divided by the duration, both in seconds; with
                // 0.016 elapsed and 0.5 seconds one frame adds 0.032.
                this.Opacity += elapsedTime / this.fadeDuration;
            }
            else
            {
                this.Opacity -= elapsedTime / this.fadeDuration;
            }

            // Check if we are visible
            this.IsVisible = this.Opacity > 0f;
            if (!this.IsVisible)
            {
                return;
            }

            // Check user input
            if (this.Enabled && this.Opacity > 0.5f)
            {
                this.OnCheckForInput();
            }

            // Update actual form
            this.OnUpdateForm(elapsedTime);

            // Show the things
            base.OnUpdate(elapsedTime);
        }

        /// <summary>Check for user input and do event triggering.</summary>
        protected virtual void OnCheckForInput()
        {
            // We only support the 'back' given command
            if (this.GameServices.InputServices.IsKeyPressed(GameActionKey.Back))
            {
                this.Enabled = false;
            }
        }

        /// <summary>Update the form. Use this method to change the data being presented.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        protected abstract void OnUpdateForm(float elapsedTime);
        #endregion

        #region Help Methods

        /// <summary>Initialize the form.</summary>
        private void Initialize()
        {
            // Set resolution
            this.OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);
            // The form starts visible at zero opacity and the first update decides its visibility.
            this.IsVisible = true;
            this.Opacity = 0f;

            // Create the default background
            this.background = new GraphicalPictureBox(this.GameServices.GraphicsServices.SceneManager);
            this.background.ZOrder.RelativeValue = 0;
            this.background.Anchor = AnchorStyles.Top | AnchorStyles.Bottom;
            this.Controls.Add(this.background);

            // Create the back text
            this.backTextBox = new GraphicalTextBox(this.GameServices.GraphicsServices.SceneManager);
            this.backTextBox.Font = this.GameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.backTextBox.Text = this.GameServices.UIServices.ContentProvider.GetGuideText("MiniGameBack");
            this.backTextBox.Anchor = AnchorStyles.Bottom;
            // The back text is drawn above the background, which sits at z order 0.
            this.backTextBox.ZOrder.RelativeValue = 10;
            this.backTextBox.Location = new Vector2(100, 600);
            this.backTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
            this.backTextBox.Format.LineAlignment = TextAlignment.Far;
            this.backTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.backTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.backTextBox.Color = Color.White;
            this.Controls.Add(this.backTextBox);
        }
        #endregion
    }
}
