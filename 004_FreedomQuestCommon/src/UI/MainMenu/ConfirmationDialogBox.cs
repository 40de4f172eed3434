/*
 * A modal yes/no confirmation form with a dark backdrop, a background, title and body texts, two
 * buttons and a guide text. OnUpdate fades the form in while DialogResult is null and accepts
 * input once opacity passes 0.5. When a result is set, the form fades out and removes itself from
 * the screen's forms at zero opacity. Left and right select Yes or No, Interaction commits the
 * selection, and Back commits No. The owner polls DialogResult to learn the choice.
 */
using System.Collections.Generic;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Services;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects;
using SyroZo.SceneManagement.RenderManagement;
using FreedomQuest.Common.UI.Localization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Common.UI.MainMenu
{
    class ConfirmationDialogBox : Form
    {
        #region Construction & Initialization
        /// <summary>
        /// Creates a new instance of the confirmation dialog box.
        /// </summary>
        public ConfirmationDialogBox(GameServices gameServices, string titleTextName, string bodyTextName)
        {
            this.gameServices = gameServices;
            Initialize(titleTextName, bodyTextName);
        }

        /// <summary>
        /// Initializes the form.
        /// </summary>
        void Initialize(string titleTextName, string bodyTextName)
        {
            // All hard-coded positions and sizes below are in this 1280x720 reference space.
            OriginalResolution = new Size(1280, 720);
            FillScreen = false;

            // Initialize the fading blackness.
            this.Opacity = 0;
            GraphicalPictureBox darkness = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            darkness.Image = new NonLocalizedImage(new SimpleImage(gameServices.GraphicsServices.SceneManager.RenderServices, EffectCache.BlackTexture));
            darkness.Opacity = 0.5f;
            // A relative z-order of -1 puts the backdrop under the background. The texts and
            // buttons sit above it at 1, and the guide text at 2.
            darkness.ZOrder.RelativeValue = -1;
            darkness.Location = new Vector2(-1, -1);
            darkness.Center = new Vector2(darkness.Image.Value.Size.Width / 2, darkness.Image.Value.Size.Height / 2);
            // Both axes are scaled by the reference width. With Center at the image's middle, the
            // black image grows outward around Location and covers far more than the form.
            darkness.Scale = new Vector2(this.OriginalResolution.Width);
            darkness.Anchor = AnchorStyles.Top;
            this.Controls.Add(darkness);

            // Initialize the slate.
            this.background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/DialogBoxBackground");
            // Centres the background. For example, a 480-wide background gets x = (1280 - 480) / 2
            // = 400.
            background.Location = new Vector2((this.OriginalResolution.Width - background.Size.Width) / 2, (this.OriginalResolution.Height - background.Size.Height) / 2);
            this.Controls.Add(background);        

            // Initialize the title text box.
            this.titleTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            this.titleTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.titleTextBox.Text = gameServices.UIServices.ContentProvider.GetText(titleTextName);
            this.titleTextBox.Color = Color.White;
            // Offsets are added to the background's top-left, and only once here. If the
            // background moves later, these controls keep their positions.
            this.titleTextBox.Location = new Vector2(20, 18) + this.background.Location;
            this.titleTextBox.TextAreaSize = new Size(427, 67);
            this.titleTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Near;
            this.titleTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            this.titleTextBox.ZOrder.RelativeValue = 1;
            this.Controls.Add(titleTextBox);

            // The body one.
            this.bodyTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            this.bodyTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.bodyTextBox.Text = gameServices.UIServices.ContentProvider.GetText(bodyTextName);
            this.bodyTextBox.Color = Color.White;
            this.bodyTextBox.Location = new Vector2(37, 94) + this.background.Location;
            this.bodyTextBox.TextAreaSize = new Size(392, 148);
            this.bodyTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
            this.bodyTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Far;
            this.bodyTextBox.ZOrder.RelativeValue = 1;
            this.Controls.Add(bodyTextBox);

            // The buttons.
            this.yesButton = new MainMenuButton(gameServices, "UI_DialogBox_Yes", true);
            this.yesButton.Location = new Vector2(69, 268) + this.background.Location;
            this.yesButton.ZOrder.RelativeValue = 1;
            this.Controls.Add(yesButton);
            this.noButton = new MainMenuButton(gameServices, "UI_DialogBox_No", true);
            this.noButton.Location = new Vector2(257, 268) + this.background.Location;
            this.noButton.ZOrder.RelativeValue = 1;
            this.Controls.Add(noButton);

            // Initialize the selected button guide text box.
            this.selectedButtonGuideTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            this.selectedButtonGuideTextBox.Color = Color.White;
            this.selectedButtonGuideTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.selectedButtonGuideTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText("", Configuration.GameInputActions.Interaction);
            this.selectedButtonGuideTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Center;
            this.selectedButtonGuideTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Near;
            // A fully transparent shadow color hides the guide text's shadow.
            this.selectedButtonGuideTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
            this.selectedButtonGuideTextBox.TextAreaSize = new Size(200, 50);
            this.selectedButtonGuideTextBox.ZOrder.RelativeValue = 2;
            this.Controls.Add(selectedButtonGuideTextBox);
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets the dialog result.
        /// </summary>
        public DialogResults? DialogResult
        {
            // Stays null while the user is choosing. It is set only by Interaction or Back in
            // CheckForInput, and setting it also starts the fade-out.
            get;
            private set;
        }
        #endregion

        #region Updating Logic
        /// <summary>
        /// Refreshes us.
        /// </summary>
        /// <param name="elapsedTime"></param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Update the opacity.
            if (this.DialogResult == null)
            {
                // Opacity changes by 2 per unit of elapsedTime, so a fade from 0 to 1 takes half a
                // unit.
                Opacity += elapsedTime * 2;
            }
            else
            {
                Opacity -= elapsedTime * 2;
            }

            // Opacity starts at 0 but rises on the first update, so the form is visible from that
            // frame. After a result it drops to zero or below, and the form removes itself and
            // returns before the base update runs.
            IsVisible = Opacity > 0;
            if (!IsVisible)
            {
                // Remove us.
                gameServices.UIServices.Screen.Forms.Remove(this);
                return;
            }

            // Input. Don't accept input during the start-up phase.
            if (Opacity > 0.5f)
            {
                if (DialogResult == null)
                {
                    CheckForInput();
                }
            }

            UpdateButtons();

            UpdateSelectedButtonGuideTextBox();

            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Determines whether the user has clicked on any button.
        /// </summary>
        void CheckForInput()
        {
            // The else-if chain handles one action per update, with left taking precedence over
            // right, Interaction and Back.
            if (gameServices.InputServices.IsKeyPressed(FreedomQuest.Common.Control.GameActionKey.UnitLeft))
            {
                this.currentResult = DialogResults.Yes;
            }
            else if (gameServices.InputServices.IsKeyPressed(FreedomQuest.Common.Control.GameActionKey.UnitRight))
            {
                this.currentResult = DialogResults.No;
            }
            else if (gameServices.InputServices.IsKeyPressed(FreedomQuest.Common.Control.GameActionKey.Interaction))
            {
                // Commits whichever button is currently selected, which is No if the user never
                // moved.
                this.DialogResult = currentResult;
            }
            else if (gameServices.InputServices.IsKeyPressed(FreedomQuest.Common.Control.GameActionKey.Back))
            {
                currentResult = DialogResults.No;
                this.DialogResult = currentResult;
            }
        }

        /// <summary>
        /// Updates the buttons to indicate as to which button is now being selected by the user.
        /// </summary>
        void UpdateButtons()
        {
            // Any value other than No highlights Yes, so exactly one button is selected at any
            // time.
            if (currentResult == DialogResults.No)
            {
                this.noButton.IsSelected = true;
                this.yesButton.IsSelected = false;
            }
            else
            {
                this.noButton.IsSelected = false;
                this.yesButton.IsSelected = true;
            }
        }

        /// <summary>
        /// Performs the update of the current "Selected Button"'s guide text box.
        /// </summary>
        void UpdateSelectedButtonGuideTextBox()
        {
            MainMenuButton selectedButton = null;
            if (yesButton.IsSelected)
                selectedButton = this.yesButton;
            else
                selectedButton = noButton;

            // Places the guide text 205 units left of the selected button and centres it
            // vertically on the button. For a 30-high button, (50 - 30) / 2 = 10, so the box
            // starts 10 above the button's top.
            this.selectedButtonGuideTextBox.Location = selectedButton.Location - new Vector2(205, (selectedButtonGuideTextBox.TextAreaSize.Height - selectedButton.Size.Height) / 2);
        }
        #endregion

        #region Data Members
        GraphicalPictureBox background;
        GraphicalTextBox titleTextBox;
        GraphicalTextBox bodyTextBox;
        MainMenuButton yesButton;
        MainMenuButton noButton;
        GameServices gameServices;
        GraphicalTextBox selectedButtonGuideTextBox; // This guide text box is the one which tells the user what will change if he would press the keys assigned to the current game input actions (Left, Right, and Back).
        /// <summary>
        /// Defaults to No, so No is highlighted first and an immediate Interaction answers No.
        /// </summary>
        DialogResults currentResult = DialogResults.No;
        #endregion
    }
}
