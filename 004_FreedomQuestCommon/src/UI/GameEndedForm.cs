/*
 * Shows a closing screen over a black backdrop: a title fades in first, then a prompt to continue,
 * and pressing the interaction key fades the whole form out. One private opacity counter drives
 * both text boxes with a one-unit lag between them. It starts at -1 and rises by half a unit per
 * second while Enabled, and while it is still below zero the effect, speech and music categories
 * are stopped every frame. Subclasses may replace OnInitialize to build other controls; OnUpdate
 * null-checks the three controls it manages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SyroZo.Utilities.Core;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.UI
{
    //--------------------------------------------------------
    //   GameEndedForm
    //--------------------------------------------------------
    #region GameEndedForm
    public class GameEndedForm : Form
    {       
        protected readonly GameServices gameServices;
        private GraphicalPictureBox background;
        protected GraphicalTextBox continueTextBox;
        protected GraphicalTextBox titleTextTextBox;
        /// <summary>
        /// Starting at -1, the title stays transparent for two seconds and reaches 1 after four,
        /// while the prompt, one unit behind, reaches 0.5 after five.
        /// </summary>
        private float opacity = -1;

        public GameEndedForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            this.ShowCreditsAfterThis = true;
            Initialize();
        }

        public bool Enabled { get; set; }
        public bool ShowCreditsAfterThis { get; set; }

        protected virtual void OnInitialize()
        {
            this.background = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            this.background.Image = new UI.Localization.NonLocalizedImage(new SyroZo.SceneManagement.RenderManagement.SimpleImage(gameServices.GraphicsServices.SceneManager.RenderServices, SyroZo.SceneManagement.EffectCache.BlackTexture));
            this.background.Opacity = 1;
            this.background.ZOrder.RelativeValue = 0;
            this.background.Location = new Vector2(-1, -1);
            this.background.Center = new Vector2((float)(this.background.Image.Value.Size.Width / 2), (float)(this.background.Image.Value.Size.Height / 2));
            // The backdrop is centred on its own midpoint and scaled uniformly by the design width
            // set in Initialize (1280), so OriginalResolution must be set before this runs.
            this.background.Scale = new Vector2(this.OriginalResolution.Width);
            this.background.Anchor = AnchorStyles.None;
            this.Controls.Add(this.background);

            this.continueTextBox = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.continueTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.continueTextBox.Text = this.gameServices.UIServices.ContentProvider.GetGuideText("ToBeContinuedContinue");
            this.continueTextBox.Anchor = AnchorStyles.Bottom;
            this.continueTextBox.ZOrder.RelativeValue = 2;
            this.continueTextBox.Location = new Vector2(100.0f, 600.0f);
            this.continueTextBox.TextAreaSize = new Size(300, 50);
            this.continueTextBox.Format.LineAlignment = TextAlignment.Far;
            this.continueTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.continueTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.continueTextBox.Color = Color.White;
            this.Controls.Add(this.continueTextBox);

            this.titleTextTextBox = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.titleTextTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("BigFont");
            this.titleTextTextBox.Text = this.gameServices.UIServices.ContentProvider.GetText("ToBeContinuedText");
            this.titleTextTextBox.Anchor = AnchorStyles.Top;
            this.titleTextTextBox.ZOrder.RelativeValue = 3;
            this.titleTextTextBox.TextAreaSize = new Size(500, 100);
            this.titleTextTextBox.Format.LineAlignment = TextAlignment.Near;
            this.titleTextTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.titleTextTextBox.Format.ShadowColor = Color.TransparentBlack;
            this.titleTextTextBox.Color = Color.White;
            this.Controls.Add(this.titleTextTextBox);           
        }        
        protected override void OnUpdate(float elapsedTime)
        {
            if (this.Enabled)
            {
                this.opacity += elapsedTime * 0.5f;
            }
            else
            {
                // Once input disables the form, it fades out through the form's own Opacity
                // property at one unit per second. When that reads 0, the form hides itself and
                // skips the rest of the update, including base.OnUpdate.
                this.Opacity -= elapsedTime;
                if (this.Opacity == 0)
                {
                    this.IsVisible = false;
                    return;
                }
            }

            //Visible
            if (this.opacity > -1)
            {
                this.IsVisible = true;
            }

            // Past 2 the counter no longer writes the children, so the title and prompt keep their
            // last values. The prompt is set to the counter minus one, for example 0.5 when the
            // counter is 1.5.
            if (this.opacity <= 2)
            {
                if (this.background != null)
                {
                    this.background.Opacity = 1;
                }
                if (this.titleTextTextBox != null)
                {
                    this.titleTextTextBox.Opacity = this.opacity;
                }
                if (this.continueTextBox != null)
                {
                    this.continueTextBox.Opacity = this.opacity - 1.0f;
                }

            }

            if (this.opacity < 0)
            {
                // This runs every frame while the counter is below zero, i.e. the first two
                // seconds after construction, so any sound started in that window is stopped
                // again.
                gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Stop();
                gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Stop();
                gameServices.AudioServices.AudioCategories[AudioCategories.Music].Stop();
            }

            if (this.continueTextBox != null)
            {
                // Input is read only once the prompt is at least half visible. Because of the
                // one-unit lag, that happens when the counter reaches 1.5, five seconds in.
                if (this.continueTextBox.Opacity >= 0.5f)
                {
                    CheckForInput();
                }
            }
            
            base.OnUpdate(elapsedTime);
        }
        private void CheckForInput()
        {
            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                this.Enabled = false;
            }
        }
        private void Initialize()
        {
            // The design resolution must exist before OnInitialize scales the backdrop by its
            // width, and Enabled is switched on only after the controls exist.
            this.OriginalResolution = new Size(1280, 720);
            this.Opacity = 1;
            OnInitialize();
            this.Enabled = true;
        }
    }
    #endregion
}
