namespace FreedomQuest.Common.UI.InGame
{
    using FreedomQuest.Common.UI.Localization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.Core;
    using FreedomQuest.Common.Entities;
    using FreedomQuest.Common.Characters;
    using FreedomQuest.Common.Items;
    using SyroZo.SceneManagement.RenderManagement;

    /// <summary>
    /// Represents a collection control that present the special object a player holds in his hands.
    /// </summary>
    internal class HandStatsControl : CollectionControl, IAnimatedControl
    {
        /// <summary>
        /// Contains the time it takes to blend from image to image or from text to text.
        /// </summary>
        private const float blendDuration = 0.5f;

        /// <summary>
        /// The scene manager.
        /// </summary>
        private SceneManager sceneManager;

        /// <summary>
        /// The content provider.
        /// </summary>
        private LocalizedContentProvider contentProvider;

        /// <summary>
        /// The new handlded object.
        /// </summary>
        private GameObject newObject;

        /// <summary>
        /// The current object being shown.
        /// </summary>
        private GameObject currentObject;

        /// <summary>
        /// The text to present for the first line.
        /// </summary>
        private ILocalizedContent<string> textMessage1;

        /// <summary>
        /// The text to present for the second line.
        /// </summary>
        private ILocalizedContent<string> textMessage2;

        /// <summary>
        /// Contains the thumbnail displayed near the stats.
        /// </summary>
        private GraphicalPictureBox thumbnail;

        /// <summary>
        /// Contains the text box for the first line.
        /// </summary>
        private GraphicalTextBox textBox1;

        /// <summary>
        /// Contains the text box for the second line.
        /// </summary>
        private GraphicalTextBox textBox2;

        /// <summary>
        /// Contains the position of the control on the screen.
        /// </summary>
        private Vector2 position = new Vector2(90, 70);

        /// <summary>
        /// Initializes a new instance of the <see cref="HandStatsControl"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="contentProvider">The content provider.</param>
        public HandStatsControl(
            SceneManager sceneManager, LocalizedContentProvider contentProvider)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;

            this.Initialize();
        }

        /// <summary>
        /// Gets or sets the special object in hand.
        /// </summary>
        public GameObject ObjectInHand
        {
            get { return this.newObject; }
            set { this.newObject = value; }
        }

        /// <summary>
        /// Gets or sets the message for the first line.
        /// </summary>
        public ILocalizedContent<string> TextMessage1
        {
            get
            {
                return this.textMessage1;
            }

            set
            {
                this.textMessage1 = value;
            }
        }

        /// <summary>
        /// Gets or sets the message for the second line.
        /// </summary>
        public ILocalizedContent<string> TextMessage2
        {
            get
            {
                return this.textMessage2;
            }

            set
            {
                this.textMessage2 = value;
            }
        }

        /// <summary>
        /// Runs when the control is updated.
        /// </summary>
        /// <param name="elapsedTime">The amount of time that passed since the last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Update the message on the first line's text box.
            if (this.textBox1.Text == null || this.textMessage1 == null ||
                this.textBox1.Text.Value != this.textMessage1.Value)
            {
                // Fades the old text out fully before swapping. Once the text matches, the next
                // branch fades it back in. Each phase takes 0.5 seconds.
                if (this.textBox1.Opacity > 0)
                {
                    this.textBox1.Opacity -= elapsedTime / blendDuration;
                }
                else
                {
                    // The swap happens only after opacity reaches zero, so new text is never shown
                    // half-faded.
                    this.textBox1.Text = this.textMessage1;
                }
            }
            else
            {
                this.textBox1.Opacity += elapsedTime / blendDuration;
            }

            // Update the message on the second line's text box.
            if (this.textBox2.Text == null || this.textMessage2 == null ||
                this.textBox2.Text.Value != this.textMessage2.Value)
            {
                if (this.textBox2.Opacity > 0)
                {
                    this.textBox2.Opacity -= elapsedTime / blendDuration;
                }
                else
                {
                    this.textBox2.Text = this.textMessage2;
                }
            }
            else
            {
                this.textBox2.Opacity += elapsedTime / blendDuration;
            }

            // Compares references, so handing over another object of the same kind still
            // cross-fades the thumbnail.
            if (this.currentObject != this.newObject)
            {
                if (this.thumbnail.Opacity > 0)
                {
                    this.thumbnail.Opacity -= elapsedTime / blendDuration;
                }
                else
                {
                    // The current object changes only while the thumbnail is invisible, and the
                    // new image starts at opacity 0.
                    this.currentObject = this.newObject;
                    this.UpdateItemThumbnail();
                }
            }
            else
            {
                this.thumbnail.Opacity += elapsedTime / blendDuration;
            }

            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Create the background.
            var background = new GraphicalPictureBox(this.sceneManager);
            background.Image = this.contentProvider.GetImage("In-Game/Hand Stats/Background");
            background.ZOrder.RelativeValue = 0;
            this.Children.Add(background);

            // Create the thumbnail.
            this.thumbnail = new GraphicalPictureBox(this.sceneManager);
            // The current object is null at this point, so the thumbnail starts as the empty-hand
            // image.
            this.UpdateItemThumbnail();
            this.thumbnail.Anchor = AnchorStyles.Top;
            this.thumbnail.ZOrder.RelativeValue = 3;
            this.Children.Add(this.thumbnail);

            // Create the foreground.
            var foreground = new GraphicalPictureBox(this.sceneManager);
            foreground.Image = this.contentProvider.GetImage("In-Game/Hand Stats/Foreground");
            foreground.ZOrder.RelativeValue = 4;
            this.Children.Add(foreground);

            // Create and initialize the first line's text box.
            this.textBox1 = new GraphicalTextBox(this.sceneManager);
            this.textBox1.Font = this.contentProvider.GetFont("SmallFont");
            this.textBox1.ZOrder.RelativeValue = 5;
            // A negative x places the text to the left of the control's own origin.
            this.textBox1.Location = new Vector2(-200, 75);
            this.textBox1.Anchor = AnchorStyles.Top;
            this.textBox1.TextAreaSize = new Size(200, 75);
            this.textBox1.Color = Color.White;
            this.textBox1.Format.VerticalAlignment = TextAlignment.Near;
            this.textBox1.Format.LineAlignment = TextAlignment.Center;
            this.textBox1.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.textBox1.Opacity = 0;
            this.Children.Add(this.textBox1);

            // Create and initialize the second line's text box.
            this.textBox2 = new GraphicalTextBox(this.sceneManager);
            this.textBox2.Font = this.contentProvider.GetFont("SmallFont");
            this.textBox2.ZOrder.RelativeValue = 5;
            this.textBox2.Location = new Vector2(-200, 0); ;
            this.textBox2.Anchor = AnchorStyles.Top;
            this.textBox2.TextAreaSize = new Size(200, 75);
            this.textBox2.Color = Color.White;
            this.textBox2.Format.VerticalAlignment = TextAlignment.Near;
            this.textBox2.Format.LineAlignment = TextAlignment.Center;
            this.textBox2.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.textBox2.Opacity = 0;
            this.Children.Add(this.textBox2);
        }

        /// <summary>
        /// Updates the item thumbnail.
        /// </summary>
        private void UpdateItemThumbnail()
        {
            // An empty hand shows the hand image at its natural scale.
            if (this.currentObject == null)
            {
                this.thumbnail.Image = this.contentProvider.GetImage("In-Game/Hand Stats/Hand");
                this.thumbnail.Location = new Vector2(0, 0);
                this.thumbnail.Scale = new Microsoft.Xna.Framework.Vector2(1);
            }
            else
            {
                Texture2D thumbnailImage = null;
                if (this.currentObject is Character)
                {
                    thumbnailImage = (this.currentObject as Character).CharacterProperties.PortraitImage;
                }
                else if (this.currentObject is Item)
                {
                    thumbnailImage = (this.currentObject as Item).ItemProperties.ThumbnailImage;
                }
                else
                {
                    // Only characters and items have thumbnails. Any other object type throws
                    // here.
                    throw new System.ApplicationException("Unexpected obejct type: " + this.currentObject.GetType());
                }
                
                this.thumbnail.Image = new NonLocalizedImage(new SimpleImage(this.sceneManager.RenderServices, thumbnailImage));
                this.thumbnail.Location = new Vector2(25, 25);
                // Scales the image to 100 pixels wide. A 200-pixel-wide portrait gets a scale of
                // 0.5.
                this.thumbnail.Scale = new Microsoft.Xna.Framework.Vector2(100f / this.thumbnail.Image.Value.Size.Width);
            }

            // Each new image starts transparent so that OnUpdate fades it in.
            this.thumbnail.Opacity = 0;
        }
    }
}
