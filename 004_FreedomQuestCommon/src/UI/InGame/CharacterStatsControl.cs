namespace FreedomQuest.Common.UI.InGame
{
    using FreedomQuest.Common.Characters;
    using FreedomQuest.Common.UI.Localization;
    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.SceneManagement.RenderManagement;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A control used to show a character's state.
    /// </summary>
    internal class CharacterStatsControl : CollectionControl, IAnimatedControl
    {
        private readonly SceneManager sceneManager;
        private readonly LocalizedContentProvider contentProvider;
        private GraphicalPictureBox health;
        private GraphicalPictureBox mana;
        private GraphicalPictureBox portrait;
        private GraphicalTextBox textMessageBox;
        private Character character;

        /// <summary>
        /// Holds the position of the top left corner of the control.
        /// </summary>
        private Vector2 position = new Vector2(90, 70);

        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterStatsControl"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager to be used for rendering.</param>
        /// <param name="contentProvider">The content provider for getting the control's textures and fonts.</param>
        /// <param name="character">The character whose information will be presented.</param>
        public CharacterStatsControl(SceneManager sceneManager, LocalizedContentProvider contentProvider, Character character)
        {
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
            // The character must have a portrait image, because Initialize builds the portrait
            // from it without a null check.
            this.character = character;
            this.Initialize();
        }

        /// <summary>
        /// Gets the character that this control represents.
        /// </summary>
        public Character Character
        {
            get
            {
                return this.character;
            }
        }

        /// <summary>
        /// Gets or sets the text message shown beside the character.
        /// </summary>
        public ILocalizedContent<string> TextMessage
        {
            get
            {
                return this.textMessageBox.Text;
            }
            
            set
            {
                this.textMessageBox.Text = value;
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Add a background image.
            GraphicalPictureBox background = new GraphicalPictureBox(this.sceneManager);
            background.Image = this.contentProvider.GetImage("In-Game/Character Stats/Background");
            // Z-order runs from background (0) to bars, portrait, border and text (5). The border
            // is drawn over the portrait.
            background.ZOrder.RelativeValue = 0;
            this.Children.Add(background);

            // Add a health bar.
            this.health = new GraphicalPictureBox(this.sceneManager);
            this.health.Image = this.contentProvider.GetImage("In-Game/Character Stats/Health 7");
            this.health.ZOrder.RelativeValue = 1;
            this.Children.Add(this.health);

            // Add a mana bar.
            this.mana = new GraphicalPictureBox(this.sceneManager);
            this.mana.Image = this.contentProvider.GetImage("In-Game/Character Stats/Mana 7");
            this.mana.ZOrder.RelativeValue = 2;
            this.Children.Add(this.mana);

            // Add a portrait.
            this.portrait = new GraphicalPictureBox(this.sceneManager);
            this.portrait.Image = new NonLocalizedImage(new SimpleImage(this.sceneManager.RenderServices, this.character.CharacterProperties.PortraitImage));
            this.portrait.Location = new Vector2(33, 33);
            this.portrait.Anchor = AnchorStyles.None;
            // This scales the portrait to 84 pixels wide. Example: a 168-pixel-wide image gets a
            // scale of 0.5.
            this.portrait.Scale = new Vector2(84f / this.portrait.Image.Value.Size.Width);
            this.portrait.ZOrder.RelativeValue = 3;
            this.Children.Add(this.portrait);

            // Add a foreground border image.
            GraphicalPictureBox foreground = new GraphicalPictureBox(this.sceneManager);
            foreground.Image = this.contentProvider.GetImage("In-Game/Character Stats/Foreground");
            foreground.ZOrder.RelativeValue = 4;
            this.Children.Add(foreground);

            // Add the text box.
            this.textMessageBox = new GraphicalTextBox(this.sceneManager);
            this.textMessageBox.Font = this.contentProvider.GetFont("SmallFont");
            this.textMessageBox.ZOrder.RelativeValue = 5;
            // The message box sits right of the foreground border, 250 pixels wide and as tall as
            // the border image.
            this.textMessageBox.Location = new Vector2(foreground.Image.Value.Size.Width, 0);
            this.textMessageBox.TextAreaSize = new SyroZo.Utilities.Core.Size(250, foreground.Image.Value.Size.Height);
            this.textMessageBox.Color = Color.White;
            this.textMessageBox.Format.VerticalAlignment = TextAlignment.Near;
            this.textMessageBox.Format.LineAlignment = TextAlignment.Far;
            this.textMessageBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.Children.Add(this.textMessageBox);
        }

        /// <summary>
        /// Called when [update].
        /// </summary>
        /// <param name="elapsedTime">The amount of seconds elapsed from last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
        }
    }
}
