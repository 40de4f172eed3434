using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using SyroZo.UI;
using SyroZo.UI.Forms;

namespace FreedomQuest.Episode101.MiniGames
{
    /// <summary>
    /// Mini-game form for the Portal Junction Box.
    /// </summary>
    internal class PortalJunctionBoxForm : BaseMiniGameForm
    {
        private GameServices gameServices;
        private PortalJunctionBoxControl junctionBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="PortalJunctionBoxForm"/> class.
        /// </summary>
        /// <param name="gameServices">Game services.</param>
        public PortalJunctionBoxForm(GameServices gameServices) : base(gameServices)
        {
            this.gameServices = gameServices;
            // Initialize reads gameServices, so the field must be assigned before this call.
            this.Initialize();
            // ExitReason starts as BackButton, so closing the form by any route the junction box
            // does not report still reads as backing out.
            this.ExitReason = ExitReasons.BackButton;
        }

        /// <summary>
        /// Gets the reason this form was exited.
        /// </summary>
        public ExitReasons ExitReason { get; private set; }

        /// <inheritdoc/>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Once the user selects an exit reason, then close the form!
            if (this.junctionBox.ExitReason != null)
            {
                // The junction box's reason is copied before hiding, so a caller reacting to the
                // form closing sees the player's choice rather than BackButton.
                this.ExitReason = this.junctionBox.ExitReason.Value;
                // Hiding the form is what closes the mini-game; the check repeats every frame
                // while ExitReason stays non-null.
                this.IsVisible = false;
            }
        }

        /// <summary>
        /// Reasons this form was exited.
        /// </summary>
        public enum ExitReasons
        {
            /// <summary>The player elected to examine the portal door.</summary>
            PortalDoor,
            /// <summary>The player elected to examine the safe door.</summary>
            SafeDoor,
            /// <summary>The player elected to examine the main portal.</summary>
            Portal,
            /// <summary>The player backed out of the screen.</summary>
            BackButton,
            /// <summary>The player did not enter the code in time.</summary>
            TimeOut,
        }

        /// <summary>
        /// Initializes everything in this form.
        /// </summary>
        private void Initialize()
        {
            // Locations and sizes below are in this 1280x720 layout and are scaled with the
            // anchors.
            this.OriginalResolution = new Size(1280, 720);
            this.BackgroundImage = this.gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Background");

            // Junction box.
            this.junctionBox = new PortalJunctionBoxControl(this.gameServices);
            this.junctionBox.Anchor = AnchorStyles.None;
            // Z order 1 keeps the junction box and help text above the background image.
            this.junctionBox.ZOrder.RelativeValue = 1;
            this.Controls.Add(this.junctionBox);

            // Help text.
            GraphicalTextBox helpText = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            helpText.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            helpText.Text = this.gameServices.UIServices.ContentProvider.GetGuideText("ChangeNumPadChoice");
            helpText.Anchor = AnchorStyles.Bottom;
            helpText.ZOrder.RelativeValue = 1;
            // With a 300x50 text area this places the help text at 880..1180 by 600..650 in the
            // 1280x720 layout.
            helpText.Location = new Microsoft.Xna.Framework.Vector2(880, 600);
            helpText.TextAreaSize = new Size(300, 50);
            helpText.Format.LineAlignment = TextAlignment.Center;
            helpText.Format.VerticalAlignment = TextAlignment.Near;
            helpText.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            helpText.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            this.Controls.Add(helpText);
        }
    }
}
