using System.Linq;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using FreedomQuest.Common.Services;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// Implements a main-menu button control, derived from CollectionControl, 
    /// Specific class for implementing the main-menus functionality.
    /// 
    /// This class won't be discussed, since it's very trivial and there are other
    /// samples which handle buttons and UI. 
    /// </summary>
    class MainMenuButton : CollectionControl
    {
        #region Constructors/Destructor
        /// <summary>
        /// Constructor for a main menu button instance.
        /// </summary>
        /// <param name="gameServices">core services instance</param>
        /// <param name="buttonTextName">button text name - language resource variable's name.</param>
        /// <param name="isDialogBoxButton">true if it's a button for a dialog box, false for main-menu.</param>
        public MainMenuButton(GameServices gameServices, string buttonTextName, bool isDialogBoxButton)
        {
            this.Initialize(gameServices, buttonTextName, isDialogBoxButton);
        }
        #endregion

        #region Public properties


        /// <summary>
        /// Is the button currently selected.
        /// </summary>
        public bool IsSelected
        {
            get { return this.isSelected; }
            set { this.isSelected = value; }
        }
        #endregion

        #region Overriden properties
        /// <summary>
        /// The size of the control (read only).
        /// </summary>
        public override SyroZo.Utilities.Core.Size Size
        {
            get { return this.buttonBackground.Image.Value.Size; }
        }
        #endregion

        #region Overriden Methods
        /// <summary>
        /// When the button gets focus - it should draw itself differently using effects etc.
        /// </summary>
        /// <param name="elapsedTime">the time since the last draw</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // The background fades in over one second while selected and out over one second
            // otherwise, kept within 0 to 1.
            if (this.isSelected)
                this.backgroundOpacity += elapsedTime;
            else
                this.backgroundOpacity -= elapsedTime;

            if (this.backgroundOpacity > 1)
                this.backgroundOpacity = 1;
            if (this.backgroundOpacity < 0)
                this.backgroundOpacity = 0;

            // The pulse moves between 0.5 and 1 at one unit per second, reversing at each end; for
            // example 0.9 plus 0.2 is held at 1 and then falls.
            this.opacityFactor += elapsedTime * this.opacityDirection;
            if (this.opacityFactor > 1)
            {
                this.opacityFactor = 1;
                this.opacityDirection = -this.opacityDirection;
            }
            if (this.opacityFactor < 0.5)
            {
                this.opacityFactor = 0.5f;
                this.opacityDirection = -this.opacityDirection;
            }

            // Opacity is the product of both, so an unselected button goes fully clear while a
            // selected one pulses between half and full.
            this.buttonBackground.Opacity = this.backgroundOpacity * this.opacityFactor;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize, using the given arguments.
        /// </summary>
        /// <param name="gameServices">core services instance.</param>
        /// <param name="buttonTextName">button text name.</param>
        /// <param name="isDialogBoxButton">true if it's a button for a dialog box.</param>
        private void Initialize(GameServices gameServices, string buttonTextName, bool isDialogBoxButton)
        {
            // Create and initialize button's assets:
            this.buttonBackground = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            if (isDialogBoxButton) 
                this.buttonBackground.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/DialogBoxButton");
            else
                this.buttonBackground.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/ButtonBackground");
            // The text gets a higher relative Z order than the background, so it draws over it.
            this.buttonBackground.ZOrder.RelativeValue = 0;
            this.buttonBackground.Opacity = 0;
            this.Children.Add(this.buttonBackground);

            this.buttonText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            this.buttonText.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.buttonText.Text = gameServices.UIServices.ContentProvider.GetText(buttonTextName);
            this.buttonText.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            // The text area equals the background image size so the text is centered on the
            // button.
            this.buttonText.TextAreaSize = this.buttonBackground.Image.Value.Size;
            this.buttonText.Format.LineAlignment = TextAlignment.Center;
            this.buttonText.Format.VerticalAlignment = TextAlignment.Center;
            this.buttonText.ZOrder.RelativeValue = 1;
            this.Children.Add(this.buttonText);
        }
        #endregion

        #region Private fields
        private bool isSelected;                                    // is the button selected?
        private float backgroundOpacity;                            // current background opacity value
        private float opacityFactor = 1;                            // used for selection graphical effect 
        private float opacityDirection = -1;                        // ---||--                            
        private GraphicalTextBox buttonText;                        // button's text
        private GraphicalPictureBox buttonBackground;               // button's background image


        #endregion
    }
}
