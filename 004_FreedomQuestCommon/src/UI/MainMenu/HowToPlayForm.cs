/*
 * A full-screen menu page lists control hints over a background; it fades in while Enabled is true
 * and fades out once it is false. The owner turns the page on through Enabled, and the form turns
 * itself off when the Back action is pressed after the fade-in is at least half done. AddHint
 * stacks the hints from top to bottom by advancing a shared vertical cursor, so their order on
 * screen follows the order of the calls in Initialize.
 */
#region Using Statements
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Services;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// A form which describes how to play the game.
    /// </summary>
    class HowToPlayForm : Form
    {
        #region Fields

        GameServices gameServices;

        /// <summary>
        /// Target state of the fade rather than visibility itself: true fades in and false fades
        /// out. The Back key sets it to false from inside the form.
        /// </summary>
        bool enabled;

        /// <summary>
        /// Vertical cursor used by AddHint for the next hint's title; it starts at 70 and grows by
        /// 105 per hint.
        /// </summary>
        float currentTextVPosition = 70f;

        #endregion

        #region Initialization

        public HowToPlayForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion

        #region Enabled

        public bool Enabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        #endregion

        #region Update

        protected override void OnUpdate(float elapsedTime)
        {
            if (enabled)
            {
                // Opacity moves by elapsedTime each update, so a full fade between 0 and 1 takes
                // about one second in either direction.
                Opacity += elapsedTime;
            }
            else
            {
                Opacity -= elapsedTime;
            }

            // Visibility follows opacity, so the form stays visible during the fade-out and is
            // hidden only once opacity reaches zero.
            IsVisible = Opacity > 0f;

            if (!IsVisible)
            {
                // A hidden form returns before base.OnUpdate, so its child controls are not
                // updated.
                return;
            }

            // Input is ignored during the first half of the fade-in and during the fade-out, so a
            // Back press only counts once the page is at least half shown.
            if (Opacity > 0.5f && enabled)
            {
                CheckForInput();
            }

            base.OnUpdate(elapsedTime);
        }

        #endregion

        #region Private Helpers

        private void CheckForInput()
        {
            if (gameServices.InputServices.IsKeyPressed(GameActionKey.Back))
            {
                // This only clears the flag; the fade-out and hiding then happen over the
                // following OnUpdate calls.
                enabled = false;
            }
        }

        void Initialize()
        {
            OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);
            // The form starts fully transparent, so it stays hidden until Enabled is set.
            Opacity = 0f;

            // Background
            GraphicalPictureBox background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/Background");
            background.Anchor = AnchorStyles.Bottom | AnchorStyles.Top;
            // A ZOrder of -1 keeps the background behind the texts, which use 1.
            background.ZOrder.RelativeValue = -1;
            Controls.Add(background);

            // Continue text
            GraphicalTextBox continueText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            continueText.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            continueText.Text = gameServices.UIServices.ContentProvider.GetGuideText("InventoryBack");
            continueText.Anchor = AnchorStyles.Bottom;
            continueText.ZOrder.RelativeValue = 1;
            // The continue text is bottom anchored at y 600, below the last hint body, which spans
            // 540 to 570.
            continueText.Location = new Vector2(100f, 600f);
            continueText.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
            continueText.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
            continueText.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Center;
            continueText.Format.ShadowColor = new Color(0, 0, 0, 128);
            continueText.Color = Color.White;
            Controls.Add(continueText);

            // Create the hints
            AddHint("CameraHintTitle", "CameraHint");
            AddHint("NavigationHintTitle", "NavigationHint");
            AddHint("InventoryHintTitle", "InventoryHint");
            AddHint("ThrowHintTitle", "ThrowHint");
            AddHint("CrouchHintTitle", "CrouchHint");

        }

        /// <summary>
        /// Adds a title and a body text box at the current cursor. The title sits at
        /// currentTextVPosition with height 50, and the body sits 50 below it with height 30. The
        /// cursor then moves down 105, which leaves a 25-unit gap. For example, the first hint uses
        /// y 70 and 120, the second uses 175 and 225, and the fifth uses 490 and 540.
        /// </summary>
        void AddHint(string hintTitleName, string hintTextName)
        {
            // Text
            GraphicalTextBox title = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            title.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            title.Text = gameServices.UIServices.ContentProvider.GetGuideText(hintTitleName);
            title.Anchor = AnchorStyles.Top;
            title.ZOrder.RelativeValue = 1;
            title.Location = new Vector2(100f, currentTextVPosition);
            title.TextAreaSize = new SyroZo.Utilities.Core.Size(1080, 50);
            title.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
            title.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Center;
            title.Format.ShadowColor = new Color(0, 0, 0, 128);
            title.Color = Color.White;
            Controls.Add(title);

            // Text
            GraphicalTextBox body = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            body.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            body.Text = gameServices.UIServices.ContentProvider.GetGuideText(hintTextName);
            body.Anchor = AnchorStyles.Top;
            body.ZOrder.RelativeValue = 1;
            body.Location = new Vector2(100f, currentTextVPosition + 50f);
            body.TextAreaSize = new SyroZo.Utilities.Core.Size(1080, 30);
            body.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
            body.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Center;
            body.Format.ShadowColor = new Color(0, 0, 0, 128);
            body.Color = Color.White;
            Controls.Add(body);

            // We need to increment the text heihgt y value
            currentTextVPosition += 105;
        }
        #endregion
    }
}
