/*
 * Trial-mode purchase prompt shown as a mini-game form. A title fades in, then five reason lines
 * with bullet dots fade in one after another. A buy-now hint shows while the current player may
 * purchase content. Pressing the primary item action opens the marketplace, and once the game is
 * no longer a trial the form hides itself and stops reading input. exitIfNotBought chooses the
 * back text and, through ShouldExitGame, tells the caller whether to end the game when the player
 * is still on the trial.
 */
using System.Globalization;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.Control;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace FreedomQuest.Episode101.UI
{
    class TrialRoadBlockForm : BaseMiniGameForm
    {
        private GameServices gameServices;
        private bool exitIfNotBought;
        /// <summary>
        /// dots and reasonsTextBoxes must have the same length, because one loop indexes both by
        /// reasonsTextBoxes.Length.
        /// </summary>
        private GraphicalPictureBox[] dots = new GraphicalPictureBox[5];
        private GraphicalTextBox[] reasonsTextBoxes = new GraphicalTextBox[5];
        /// <summary>
        /// Time since the title finished fading in; it drives the staggered fade of the reasons.
        /// </summary>
        private float reasonsTime;
        private GraphicalTextBox buyNowTextBox;
        private GraphicalTextBox titleTextBox;

        public TrialRoadBlockForm(GameServices gameServices, bool exitIfNotBought) 
            : base(gameServices) 
        {
            this.gameServices = gameServices;
            this.exitIfNotBought = exitIfNotBought;

            MinTimeBeforeCloseOption = 3;

            Initialize();
        }

        public bool ShouldExitGame
        {
            // True only when the form was opened with exitIfNotBought and the game is still a
            // trial, so buying while the form is open lets play continue.
            get { return exitIfNotBought && Guide.IsTrialMode; }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Opacity rises by elapsedTime each frame, so the title reaches 1 after one unit of
            // time.
            titleTextBox.Opacity += elapsedTime;

            if (titleTextBox.Opacity >= 1)
            {
                reasonsTime += elapsedTime;

                for (int i = 0; i < reasonsTextBoxes.Length; i++)
                {
                    dots[i].Opacity = reasonsTime - 0.2f * i;
                    reasonsTextBoxes[i].Opacity = reasonsTime - 0.2f * i;
                }
            }

            // Re-evaluated every frame, so the hint appears or disappears as the current player or
            // its privileges change.
            if (ShowBuyNow)
            {
                buyNowTextBox.Opacity = 1;
            }
            else
            {
                buyNowTextBox.Opacity = 0;
            }

            // After a purchase the form hides and skips input.
            if (!Guide.IsTrialMode)
            {
                IsVisible = false;
                return;
            }
            
            CheckForInput();
        }

        private void CheckForInput()
        {
            if (ShowBuyNow)
            {
				// The marketplace can open only when ShowBuyNow holds, which also means
				// CurrentPlayer is not null here.
				if (gameServices.InputServices.IsKeyPressed(GameActionKey.PrimaryItemAction))
                {
                    Guide.ShowMarketplace(gameServices.CurrentPlayer.PlayerIndex);
                }
            }
        }

        private bool ShowBuyNow
        {
            get { return gameServices.CurrentPlayer != null && gameServices.CurrentPlayer.Privileges.AllowPurchaseContent; }
        }

        private void Initialize()
        {
            BackgroundImage = gameServices.UIServices.ContentProvider.GetImage("Loading/BuyNow");

            // The back text tells the player whether leaving ends the game or returns to play.
            if (exitIfNotBought)
            {
                BackText = gameServices.UIServices.ContentProvider.GetGuideText("EndGame");
            }
            else
            {
                BackText = gameServices.UIServices.ContentProvider.GetGuideText("ContinuePlaying");
            }

            buyNowTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            buyNowTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            buyNowTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("BuyNow");
            buyNowTextBox.Anchor = AnchorStyles.Bottom;
            buyNowTextBox.ZOrder.RelativeValue = 1;
            buyNowTextBox.Location = new Vector2(880, 600);
            buyNowTextBox.TextAreaSize = new Size(300, 50);
            buyNowTextBox.Format.LineAlignment = TextAlignment.Center;
            buyNowTextBox.Format.VerticalAlignment = TextAlignment.Near;
            buyNowTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            buyNowTextBox.Color = Color.White;
            Controls.Add(buyNowTextBox);


            titleTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            titleTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("BigFont");
            titleTextBox.Text = gameServices.UIServices.ContentProvider.GetText("TrialRoadBlock_Title");
            titleTextBox.Anchor = AnchorStyles.Top;
            titleTextBox.Location = new Vector2(100, 100);
            titleTextBox.ZOrder.RelativeValue = 2;
            titleTextBox.TextAreaSize = new Size(700, 100);
            titleTextBox.Format.LineAlignment = TextAlignment.Far;
            titleTextBox.Format.VerticalAlignment = TextAlignment.Near;
            titleTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            titleTextBox.Color = Color.White;
            titleTextBox.Opacity = 0;
            Controls.Add(titleTextBox);

            // Rows are 50 pixels apart, starting at y 220; each dot sits 19 pixels below and 20
            // pixels left of its text.
            int reasonTop = 220;

            for (int i = 0; i < reasonsTextBoxes.Length; i++)
            {
                dots[i] = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
                dots[i].Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Dot");
                dots[i].Anchor = AnchorStyles.None;
                dots[i].Location = new Vector2(100, reasonTop + 50 * i + 19);
                dots[i].ZOrder.RelativeValue = 3;
                dots[i].Opacity = 0;
                Controls.Add(dots[i]);

                reasonsTextBoxes[i] = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
                reasonsTextBoxes[i].Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
                // Text keys are numbered from 1 using the invariant culture, giving
                // TrialRoadBlock_Reason1 through TrialRoadBlock_Reason5.
                reasonsTextBoxes[i].Text = gameServices.UIServices.ContentProvider.GetText("TrialRoadBlock_Reason" + (i + 1).ToString(CultureInfo.InvariantCulture));
                reasonsTextBoxes[i].Anchor = AnchorStyles.None;
                reasonsTextBoxes[i].Location = new Vector2(120, reasonTop + 50 * i);
                reasonsTextBoxes[i].ZOrder.RelativeValue = 3;
                reasonsTextBoxes[i].TextAreaSize = new Size(500, 50);
                reasonsTextBoxes[i].Format.LineAlignment = TextAlignment.Far;
                reasonsTextBoxes[i].Format.VerticalAlignment = TextAlignment.Near;
                reasonsTextBoxes[i].Format.ShadowColor = new Color(0, 0, 0, 128);
                reasonsTextBoxes[i].Color = Color.White;
                reasonsTextBoxes[i].Opacity = 0;
                Controls.Add(reasonsTextBoxes[i]);
            }
        }
    }
}
