/*
 * Extends the game-ended screen with a timed crossfade from the inherited title to a chapter 2
 * teaser. OnInitialize lets the base form build its controls, then adds a background picture and
 * three text boxes, all fully transparent. OnUpdate keeps a running time. For the first two units,
 * the inherited continue text is held hidden. After that, the title fades out at one opacity unit
 * per unit of time. Only when the title reads zero do the picture, the chapter 2 title and the
 * continue text fade in, followed by the two lower text boxes once the chapter 2 title is fully
 * opaque.
 */
using Microsoft.Xna.Framework;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;

namespace FreedomQuest.Episode101.UI
{
    /// <summary>
    /// Provides an end of game form.
    /// </summary>
    internal class EndOfChapter1Form : GameEndedForm
    {
        /// <summary>
        /// OnInitialize creates these controls and OnUpdate fades them in.
        /// </summary>
        GraphicalPictureBox chapter2Image;
        GraphicalTextBox chapter2Text;
        GraphicalTextBox infoText;
        GraphicalTextBox siteAddressText;
        /// <summary>
        /// Running total of elapsedTime across OnUpdate calls, used to delay the title fade by two
        /// units.
        /// </summary>
        float time;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndOfChapter1Form"/> class.
        /// </summary>
        /// <param name="gameServices">Game services.</param>
        public EndOfChapter1Form(GameServices gameServices) : base(gameServices)
        {
        }

        /// <summary>
        /// This method initializes stuff in this form.
        /// </summary>
        protected override void OnInitialize()
        {
            // Base initialization runs before this form's own controls are added.
            base.OnInitialize();

            this.chapter2Image = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            this.chapter2Image.Anchor = AnchorStyles.None;
            this.chapter2Image.Image = this.gameServices.UIServices.ContentProvider.GetImage("Loading/EndOfGame Background");
            // The picture uses relative Z order 1, while the three text boxes use 3.
            this.chapter2Image.ZOrder.RelativeValue = 1;
            // Every control added here starts at opacity 0 and becomes visible only through the
            // fades in OnUpdate.
            this.chapter2Image.Opacity = 0;
            this.Controls.Add(this.chapter2Image);

            this.chapter2Text = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.chapter2Text.Font = this.gameServices.UIServices.ContentProvider.GetFont("BigFont");
            this.chapter2Text.Text = this.gameServices.UIServices.ContentProvider.GetText("Chapter2Title");
            this.chapter2Text.Anchor = AnchorStyles.None;
            // The three text boxes share x 240 and a width of 800, stacked at y 400, 500 and 540.
            this.chapter2Text.Location = new Vector2(240, 400);
            this.chapter2Text.TextAreaSize = new Size(800, 100);
            this.chapter2Text.Format.ShadowColor = Microsoft.Xna.Framework.Graphics.Color.TransparentBlack;
            this.chapter2Text.Format.LineAlignment = TextAlignment.Near;
            this.chapter2Text.Format.VerticalAlignment = TextAlignment.Near;
            this.chapter2Text.Anchor = AnchorStyles.None;
            this.chapter2Text.Color = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, 192);
            this.chapter2Text.Opacity = 0;
            this.chapter2Text.ZOrder.RelativeValue = 3;
            this.Controls.Add(this.chapter2Text);

            this.infoText = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.infoText.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.infoText.Text = this.gameServices.UIServices.ContentProvider.GetText("ToBeContinuedMoreInfo");
            this.infoText.Anchor = AnchorStyles.None;
            this.infoText.Location = new Vector2(240, 500);
            this.infoText.TextAreaSize = new Size(800, 50);
            this.infoText.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            this.infoText.Format.LineAlignment = TextAlignment.Near;
            this.infoText.Format.VerticalAlignment = TextAlignment.Near;
            this.infoText.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            this.infoText.Opacity = 0;
            this.infoText.ZOrder.RelativeValue = 3;
            this.Controls.Add(this.infoText);

            this.siteAddressText = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.siteAddressText.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.siteAddressText.Text = this.gameServices.UIServices.ContentProvider.GetText("SiteAddress");
            this.siteAddressText.Anchor = AnchorStyles.None;
            this.siteAddressText.Location = new Vector2(240, 540);
            this.siteAddressText.TextAreaSize = new Size(800, 50);
            this.siteAddressText.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
            this.siteAddressText.Format.LineAlignment = TextAlignment.Near;
            this.siteAddressText.Format.VerticalAlignment = TextAlignment.Near;
            this.siteAddressText.Color = Microsoft.Xna.Framework.Graphics.Color.White;
            this.siteAddressText.Opacity = 0;
            this.siteAddressText.ZOrder.RelativeValue = 3;
            this.Controls.Add(this.siteAddressText);
        }

        /// <summary>
        /// This method is called once a frame.
        /// </summary>
        /// <param name="elapsedTime">Amount of time elapsed since last call.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            this.time += elapsedTime;
            // Before two units of time, only the continue text is forced hidden; the title is left
            // as the base form sets it.
            if (this.time >= 2)
            {
                // Each frame subtracts elapsedTime, so a title at full opacity takes one unit of
                // time to disappear.
                this.titleTextTextBox.Opacity -= elapsedTime;
                // The fade-in starts only when the title's opacity reads exactly 0.
                if (this.titleTextTextBox.Opacity == 0)
                {
                    // These three gain opacity at the same rate; for example, 60 frames of 1/60
                    // bring each from 0 to 1.
                    this.chapter2Text.Opacity += elapsedTime;
                    this.chapter2Image.Opacity += elapsedTime;
                    this.continueTextBox.Opacity += elapsedTime;

                    // The two lower text boxes start fading in only after the chapter 2 title
                    // reaches full opacity, which staggers the reveal.
                    if (this.chapter2Text.Opacity >= 1)
                    {
                        this.infoText.Opacity += elapsedTime;
                        this.siteAddressText.Opacity += elapsedTime;
                    }
                }
                else
                {
                    // While the title is still visible, every fade-in control is held at 0 so none
                    // of them shows alongside it.
                    this.chapter2Text.Opacity = 0;
                    this.chapter2Image.Opacity = 0;
                    this.continueTextBox.Opacity = 0;
                    this.infoText.Opacity = 0;
                    this.siteAddressText.Opacity = 0;
                }
            }
            else
            {
                // The continue prompt stays hidden during the initial delay.
                this.continueTextBox.Opacity = 0;
            }
        }
    }
}
