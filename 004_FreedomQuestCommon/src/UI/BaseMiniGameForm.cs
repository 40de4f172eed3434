/*
 * Shows a full-screen mini-game form on a 1280 by 720 layout, with a centered background picture
 * and a 'Back' prompt that stays hidden until a minimum time has passed. The constructor builds
 * both controls through Initialize, so derived constructors can assign BackgroundImage afterwards.
 * Each update adds the elapsed time to a running total. Once that total exceeds
 * MinTimeBeforeCloseOption, the prompt fades in and the Back key hides the form, which IsClosed
 * then reports.
 */
namespace FreedomQuest.Common.UI
{
    using Control;
    using FreedomQuest.Common.Services;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.Core;

    /// <summary>
    /// Represents the base form of a mini game.
    /// </summary>
    public abstract class BaseMiniGameForm : Form
    {
        private GameServices gameServices;
        private float minTimeBeforeCloseOption;
        /// <summary>
        /// Seconds added up across all updates since construction; nothing here resets it, so once
        /// the delay is reached the close option stays available.
        /// </summary>
        private float time;
        private GraphicalPictureBox background;
        private GraphicalTextBox backTextBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseMiniGameForm"/> class.
        /// </summary>
        /// <param name="gameServices">The game services.</param>
        protected BaseMiniGameForm(GameServices gameServices)
        {
            this.gameServices = gameServices;

            this.Initialize();
        }

        /// <summary>
        /// Gets or sets the background image.
        /// </summary>
        public ILocalizedContent<IImage> BackgroundImage
        {
            get
            {
                return this.background.Image;
            }

            // Protected, so only derived forms choose the picture; it forwards to the picture box
            // created in Initialize.
            protected set
            {
                this.background.Image = value;
            }
        }

        /// <summary>
        /// Gets or sets the back text.
        /// </summary>
        public ILocalizedContent<string> BackText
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

        /// <summary>
        /// Gets or sets the min time before close option.
        /// </summary>
        protected float MinTimeBeforeCloseOption
        {
            get
            {
                return this.minTimeBeforeCloseOption;
            }

            set
            {
                // Negative delays are clamped to zero, so the prompt appears on the first update
                // with a positive elapsed time.
                if (value < 0)
                {
                    value = 0;
                }

                this.minTimeBeforeCloseOption = value;
            }
        }

        public bool IsClosed
        {
            // The form counts as closed exactly when it is hidden, which OnUpdate does when Back
            // is pressed after the delay.
            get { return !this.IsVisible; }
        }

        /// <summary>
        /// Runs when the control is updated.
        /// </summary>
        /// <param name="elapsedTime">The amount of time that passed since the last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            this.time += elapsedTime;

            if (this.time > this.minTimeBeforeCloseOption)
            {
                this.backTextBox.IsVisible = true;

                // With a real delay, opacity equals the seconds past the delay: for a 2 second
                // delay at time 2.5 it is 0.5, and it reaches 1 at time 3. A delay of zero or
                // almost zero skips the fade.
                if (this.minTimeBeforeCloseOption > float.Epsilon)
                {
                    this.backTextBox.Opacity = this.time - this.minTimeBeforeCloseOption;
                }
                else
                {
                    this.backTextBox.Opacity = 1;
                }

                // Back is only honoured after the delay, so an earlier press does nothing.
                if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Back))
                {
                    this.IsVisible = false;
                }
            }

            base.OnUpdate(elapsedTime);
        }

        private void Initialize()
        {
            this.OriginalResolution = new Size(1280, 720);
            this.IsVisible = true;

            this.background = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            this.background.ZOrder.RelativeValue = 0;
            this.background.Anchor = AnchorStyles.Center;
            this.Controls.Add(this.background);

            // Add the 'Back' message.
            this.backTextBox = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.backTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.backTextBox.Text = this.gameServices.UIServices.ContentProvider.GetGuideText("MiniGameBack");
            this.backTextBox.Anchor = AnchorStyles.Bottom;
            this.backTextBox.ZOrder.RelativeValue = 2;
            this.backTextBox.Location = new Microsoft.Xna.Framework.Vector2(100, 600);
            this.backTextBox.TextAreaSize = new Size(300, 50);
            this.backTextBox.Format.LineAlignment = TextAlignment.Far;
            this.backTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.backTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.backTextBox.Color = Color.White;
            // Starts fully transparent; OnUpdate makes it visible and raises its opacity once the
            // delay passes.
            this.backTextBox.Opacity = 0;
            this.Controls.Add(this.backTextBox);
        }
    }
}
