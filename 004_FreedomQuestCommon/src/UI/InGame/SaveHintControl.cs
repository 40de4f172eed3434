using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SyroZo.Utilities.Core;

using SyroZo.SceneManagement;

using SyroZo.UI;
using SyroZo.UI.Forms;

using SyroZo.GraphicalUI;

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// A control that displays the hint of saving the game.
    /// </summary>
    internal class SaveHintControl : CollectionControl
    {
        #region Constants

        /// <summary>
        /// The number of seconds for blending in and out of the control.
        /// </summary>
        private const float blendDuration = 0.5f;

        /// <summary>
        /// The number of blinks of the hint sprite.
        /// </summary>
        private const float numberOfBlinks = 2.5f;

        /// <summary>
        /// The number of seconds that the blinking will last.
        /// </summary>
        private const float blinkDuration = 1.0f;

        #endregion

        /// <summary>
        /// The scene manager.
        /// </summary>
        private SceneManager sceneManager;

        /// <summary>
        /// The content provider for loading images and fonts.
        /// </summary>
        private Localization.LocalizedContentProvider contentProvider;

        /// <summary>
        /// Whether the control is enabled.
        /// </summary>
        private bool enabled;

        /// <summary>
        /// Whether the hint is to be reset.
        /// </summary>
        private bool newData;

        /// <summary>
        /// The background image.
        /// </summary>
        private GraphicalPictureBox background;

        /// <summary>
        /// The disk image.
        /// </summary>
        private GraphicalPictureBox disk;

        /// <summary>
        /// The title text box.
        /// </summary>
        private GraphicalTextBox titleTextBox;

        /// <summary>
        /// The text box.
        /// </summary>
        private GraphicalTextBox textBox;

        /// <summary>
        /// The time.
        /// </summary>
        private float blinkTime;

        /// <summary>
        /// This will be called when the control is initialized.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="contentProvider">The content provider.</param>
        public SaveHintControl(SceneManager sceneManager,
            Localization.LocalizedContentProvider contentProvider)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;

            // Initialize reads sceneManager and contentProvider, so it must run after they are
            // set.
            this.Initialize();
        }

        /// <summary>
        /// Starts showing this control.
        /// </summary>
        public void Show()
        {
            // Starts blending the control in.
            this.enabled = true;
            // Calling Show while already visible first fades the control out to zero, then back
            // in, which restarts the whole hint.
            this.newData = true;
            // The blink restarts from its beginning on every Show.
            this.blinkTime = 0.0f;
        }

        /// <summary>
        /// This will hide this control by blending it out.
        /// </summary>
        public void Hide()
        {
            // Starts blending the control out.
            this.enabled = false;
        }

        /// <summary>
        /// This will be called once per frame to update the control's logic.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time in seconds since the last frame.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Update the opacity.
            if (!this.enabled)
            {
                // The opacity changes by elapsed/0.5 per frame, so a full fade takes half a
                // second. At 60 fps that is about 0.033 per frame, or about 30 frames.
                this.Opacity -= elapsedTime / blendDuration;
                // When hidden, this returns before base.OnUpdate, so the base update does not run
                // while disabled.
                return;
            }
            else
            {
                if (this.newData)
                {
                    // Checks whether the scene is visible.
                    if (this.Opacity > 0.0f)
                    {
                        // Blends the control out.
                        this.Opacity -= elapsedTime / blendDuration;
                    }
                    else
                    {
                        // Once the opacity reaches zero or below, the following frames switch to
                        // fading in.
                        this.newData = false;
                    }
                }
                else
                {
                    // Blends the control in.
                    this.Opacity += elapsedTime / blendDuration;
                }

                // The disk animates only while the control is enabled.
                this.UpdateDisk(elapsedTime);
            }

            // Call the function in the super class.
            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Gets the size of the control.
        /// </summary>
        public override Size Size
        {
            get
            {
                // The control's size is the background image's size. All children are placed
                // inside it.
                return this.background.Size;
            }
        }

        /// <summary>
        /// This will be call when the control is initialized.
        /// </summary>
        private void Initialize()
        {
            // Sets the opacity to 0.
            this.Opacity = 0.0f;

            // Creates the background.
            this.background = new GraphicalPictureBox(this.sceneManager);
            this.background.Image = this.contentProvider.GetImage("In-Game/Save/Background");
            this.background.ZOrder.RelativeValue = 0;
            this.Children.Add(this.background);

            // Creates the disk.
            this.disk = new GraphicalPictureBox(this.sceneManager);
            this.disk.Image = this.contentProvider.GetImage("In-Game/Save/Disk");
            this.disk.Location = new Vector2(0.0f, 0.0f);
            this.disk.Anchor = AnchorStyles.None;
            this.disk.ZOrder.RelativeValue = 1;
            this.Children.Add(this.disk);

            // Creates the title text box.
            this.titleTextBox = new GraphicalTextBox(this.sceneManager);
            this.titleTextBox.Font = this.contentProvider.GetFont("BigFont");
            this.titleTextBox.Text = this.contentProvider.GetText("UI_Save_Title");
            this.titleTextBox.ZOrder.RelativeValue = 1;
            this.titleTextBox.Anchor = AnchorStyles.None;
            this.titleTextBox.Location = new Vector2(145.0f, 50.0f);
            // The width is the background minus 155, leaving the area left of x = 145 for the disk
            // plus a 10-pixel right margin.
            this.titleTextBox.TextAreaSize = new Size(this.background.Image.Value.Size.Width - 155,
                60);
            this.titleTextBox.Color = Color.White;
            this.titleTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.titleTextBox.Format.LineAlignment = TextAlignment.Far;
            // An all-transparent shadow color means no visible shadow is drawn.
            this.titleTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            this.Children.Add(this.titleTextBox);            

            // Creates the text box.
            this.textBox = new GraphicalTextBox(this.sceneManager);
            this.textBox.Font = this.contentProvider.GetFont("SmallFont");
            this.textBox.Text = this.contentProvider.GetText("UI_Save_Text");
            this.textBox.ZOrder.RelativeValue = 1;
            this.textBox.Anchor = AnchorStyles.None;
            this.textBox.Location = new Vector2(36.0f, 138.0f);
            this.textBox.TextAreaSize = new Size(316, 78);
            this.textBox.Color = Color.White;
            this.textBox.Format.VerticalAlignment = TextAlignment.Far;
            this.textBox.Format.LineAlignment = TextAlignment.Far;
            this.textBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            this.Children.Add(this.textBox);
        }

        /// <summary>
        /// Updates the disk.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time.</param>
        private void UpdateDisk(float elapsedTime)
        {
            // While the control fades in, the disk fades out at one unit per second. It then
            // blinks once the control is fully opaque.
            if (this.Opacity < 1.0f)
            {
                // The control is being blended in.
                this.disk.Opacity -= elapsedTime;
            }
            else
            {
                // Blinks the disk.
                this.blinkTime += elapsedTime;
                // |sin(π·t·2.5)| reaches zero at t = 0, 0.4 and 0.8 seconds, giving 2.5 blinks in
                // one second. At t = 1 it equals 1, so the hand-off to the steady rise below has
                // no jump.
                if (this.blinkTime < blinkDuration)
                {
                    // The control is being blinked.
                    this.disk.Opacity =
                        (float)Math.Abs(Math.Sin(Math.PI * this.blinkTime * numberOfBlinks / 1.0));
                }
                else
                {
                    // Blends the opacity to fully visible.
                    this.disk.Opacity += elapsedTime;
                }
            }
        }
    }
}
