namespace FreedomQuest.Common.UI.InGame
{
    using System;

    using FreedomQuest.Common.Logic;
    using FreedomQuest.Common.UI.Localization;
    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A control used to show low-priority generic hints.
    /// </summary>
    internal class GenericHintControl : CollectionControl
    {
        /// <summary>
        /// Opacity moves by elapsedTime / blendDuration each frame, so a full fade from 1 to 0 or
        /// from 0 to 1 takes half a second.
        /// </summary>
        private const float blendDuration = 0.5f;                   // In seconds.
        private const float numberOfBlinks = 2.5f;                  // Dimensionless. The blinking frequency of the lamp.
        private const float blinkDuration = 1;                      // In seconds.
        
        private readonly SceneManager sceneManager;
        private readonly LocalizedContentProvider contentProvider;

        private ILocalizedContent<string> title;                                // The title that will be shown.
        private ILocalizedContent<string> text;                                 // The text that will be shown.
        /// <summary>
        /// Set by Show. While it is set, the panel fades the old content out before the new title
        /// and text are put in place.
        /// </summary>
        private bool newData;
        private bool enabled;
        private GraphicalPictureBox background;
        private GraphicalPictureBox lamp;
        private GraphicalTextBox titleTextBox;
        private GraphicalTextBox textBox;
        private float blinkTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="GenericHintControl"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager to be used for rendering.</param>
        /// <param name="contentProvider">The content provider for getting the control's textures and fonts.</param>
        public GenericHintControl(SceneManager sceneManager, LocalizedContentProvider contentProvider)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            this.Initialize();
        }

        /// <summary>
        /// Displays a new message.
        /// </summary>
        /// <param name="title">The title of the message.</param>
        /// <param name="text">The text of the message.</param>
        public void Show(ILocalizedContent<string> title, ILocalizedContent<string> text)
        {
            // Both values must be non-null because they are handed to the text boxes once the
            // panel has faded out.
            if (title == null)
            {
                throw new ArgumentNullException("title");
            }

            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            this.title = title;
            this.text = text;
            // Setting both flags makes OnUpdate first fade the panel out, even if it is already
            // showing other text.
            this.newData = true;
            this.enabled = true;
            this.blinkTime = 0;
        }

        /// <summary>
        /// Hides the message.
        /// </summary>
        public void Hide()
        {
            this.enabled = false;
            this.text = null;
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        /// <param name="elapsedTime">The amount of seconds elapsed from last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Update opacity.
            if (!this.enabled)
            {
                // The early return skips base.OnUpdate, so child controls are not updated while
                // the panel is hidden.
                this.Opacity -= elapsedTime / blendDuration;
                return;
            }
            else if (this.newData)
            {
                // The texts are swapped only once opacity has dropped to 0 or below. From the next
                // frame on, the panel fades back in with the new content.
                if (this.Opacity > 0)
                {
                    this.Opacity -= elapsedTime / blendDuration;
                }
                else
                {
                    this.titleTextBox.Text = title;
                    this.textBox.Text = text;
                    this.newData = false;
                }
            }
            else
            {
                // This branch runs only after the swap, so the new text is only ever seen while
                // fading in.
                this.Opacity += elapsedTime / blendDuration;
            }

            this.UpdateLamp(elapsedTime);
            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // The panel starts invisible and appears only after Show.
            this.Opacity = 0;

            // Add the background.
            this.background = new GraphicalPictureBox(this.sceneManager);
            this.background.Image = this.contentProvider.GetImage("In-Game/Hint/Background");
            this.background.ZOrder.RelativeValue = 0;
            this.background.Opacity = 1;
            this.Children.Add(this.background);

            // Add the lamp.
            this.lamp = new GraphicalPictureBox(this.sceneManager);
            this.lamp.Image = this.contentProvider.GetImage("In-Game/Hint/Lamp");
            this.lamp.Location = new Vector2(32, 25);
            this.lamp.Anchor = AnchorStyles.None;
            this.lamp.ZOrder.RelativeValue = 1;
            this.lamp.Opacity = 0;
            this.Children.Add(this.lamp);

            // Add the title.
            this.titleTextBox = new GraphicalTextBox(this.sceneManager);
            this.titleTextBox.Font = this.contentProvider.GetFont("SmallFont");
            this.titleTextBox.ZOrder.RelativeValue = 1;
            this.titleTextBox.Anchor = AnchorStyles.None;
            this.titleTextBox.Location = new Vector2(44, 20);
            this.titleTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size(295, 60);
            this.titleTextBox.Color = Color.White;
            // The title hugs the top of its area and the body text hugs the bottom, so short texts
            // sit apart in the panel.
            this.titleTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.titleTextBox.Format.LineAlignment = TextAlignment.Near;
            this.titleTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            this.titleTextBox.Opacity = 0.75f;
            this.Children.Add(this.titleTextBox);

            // Add the text.
            this.textBox = new GraphicalTextBox(this.sceneManager);
            this.textBox.Font = this.contentProvider.GetFont("SmallFont");
            this.textBox.ZOrder.RelativeValue = 1;
            this.textBox.Anchor = AnchorStyles.None;
            this.textBox.Location = new Vector2(44, 104);
            this.textBox.TextAreaSize = new SyroZo.Utilities.Core.Size(295, 161);
            this.textBox.Color = Color.White;
            this.textBox.Format.VerticalAlignment = TextAlignment.Far;
            this.textBox.Format.LineAlignment = TextAlignment.Far;
            this.textBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            this.textBox.Opacity = 0.75f;
            this.Children.Add(this.textBox);
        }

        /// <summary>
        /// Updates the lamp.
        /// </summary>
        /// <param name="elapsedTime">The amount of seconds elapsed from last update.</param>
        private void UpdateLamp(float elapsedTime)
        {
            if (this.Opacity < 1)
            {
                this.lamp.Opacity -= elapsedTime;
            }
            else
            {
                this.blinkTime += elapsedTime;

                if (this.blinkTime < blinkDuration)
                {
                    this.lamp.Opacity = (float)Math.Abs(Math.Sin(Math.PI * this.blinkTime * numberOfBlinks / blinkDuration));
                }
                else
                {
                    this.lamp.Opacity += elapsedTime;
                }
            }
        }
    }
}
