/*
 * Mini-game form that shows the hall junction box control over a background with a guide text, and
 * hides itself once the control reports an exit reason. The reported value is cast to this form's
 * ExitReasons. Because the cast maps values by number, the two value lists must stay in the same
 * order.
 */
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Episode101.MiniGames
{
    class HallJunctionBoxForm : BaseMiniGameForm
    {
        #region Types
        public enum ExitReasons
        {
            FanCCW, FanStopped, FanCW, BackButton, TimeOut
        }
        #endregion

        GameServices gameServices;
        HallJunctionBoxControl junctionBox;

        #region Constructors
        public HallJunctionBoxForm(GameServices gameServices) :
            base (gameServices)
        {
            this.gameServices = gameServices;

            Initialize();
            // Set after Initialize; this is the reason left in place when the control never
            // reports one.
            ExitReason = ExitReasons.BackButton;
        }
        #endregion

        #region Properties
        public ExitReasons ExitReason
        {
            get;
            private set;
        }
        #endregion

        #region Protected Methods
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Checked every frame. Hiding the form is what ends the mini-game, and ExitReason then
            // holds the control's reason.
            if (junctionBox.ExitReason != null)
            {
                this.ExitReason = (ExitReasons)junctionBox.ExitReason.Value;
                IsVisible = false;
            }
        }

        private void Initialize()
        {
            // The locations and sizes below are given in this 1280x720 layout.
            OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);

            // Add background picture
            BackgroundImage = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Junction Box/Background");

            // Create the junction box
            junctionBox = new HallJunctionBoxControl(gameServices);
            junctionBox.Anchor = AnchorStyles.Top;
            junctionBox.ZOrder.RelativeValue = 1;
            Controls.Add(junctionBox);
            // Add number pad guide text
            GraphicalTextBox gtb = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            gtb.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            gtb.Text = gameServices.UIServices.ContentProvider.GetGuideText("ChangeNumPadChoice");
            gtb.Anchor = AnchorStyles.Bottom;
            gtb.ZOrder.RelativeValue = 1;
            // Places the 300x50 guide text box near the lower right of the 1280x720 layout,
            // anchored to the bottom.
            gtb.Location = new Microsoft.Xna.Framework.Vector2(880, 600);
            gtb.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
            gtb.Format.LineAlignment = TextAlignment.Center;
            gtb.Format.VerticalAlignment = TextAlignment.Near;
            gtb.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            gtb.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            Controls.Add(gtb);
        }

        #endregion
    }
}
