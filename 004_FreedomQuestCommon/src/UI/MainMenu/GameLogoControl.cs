/*
 * Plays the animated title logo. Two animated sprites, a figure and the title text, are loaded
 * from UI content and shown as picture boxes, with an episode caption below them that fades in
 * once the text animation has run its full length. OnUpdate advances both animations only while
 * the control is visible, so hiding the control pauses the logo. The text animation also sets the
 * control's size and the caption's width.
 */
using SyroZo.ContentObjects.AnimatedSpritePipeline;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.UI;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Localization;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Common.UI.MainMenu
{
    class GameLogoControl : CollectionControl
    {
        private GameServices gameServices;
        private AnimatedImage girlImage;
        private AnimatedImage textImage;
        GraphicalPictureBox girlPictureBox;
        GraphicalPictureBox textPictureBox;
        GraphicalTextBox episodeTitle;

        public GameLogoControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        public bool IsPlaying
        {
            get
            {
                // Stays true until the text animation's elapsed time reaches its duration. The
                // figure animation is not taken into account.
                return (textImage.ElapsedTime < textImage.Duration);
            }
        }

        public override SyroZo.Utilities.Core.Size Size
        {
            get
            {
                // Only the text image's size is reported, so the figure, placed at a negative Y,
                // can extend outside this area.
                return textImage.Size;
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // Returning early also skips the base update, so child controls are not updated while
            // the logo is hidden.
            if (!IsVisible)
            {
                return;
            }
            girlImage.Update(elapsedTime);
            textImage.Update(elapsedTime);
            if (IsPlaying==false)
            {
                // Opacity grows by elapsed time on each visible update after the text finishes, so
                // the caption fades in over one unit of elapsed time.
                episodeTitle.Opacity += elapsedTime;
            }
            base.OnUpdate(elapsedTime);
        }

        private void Initialize()
        {
            girlImage = new AnimatedImage(gameServices.GraphicsServices.SceneManager.RenderServices, gameServices.DiskServices.UIContent.Load<AnimatedSpriteData>("UI/Logo/Girl"));
            textImage = new AnimatedImage(gameServices.GraphicsServices.SceneManager.RenderServices, gameServices.DiskServices.UIContent.Load<AnimatedSpriteData>("UI/Logo/Text"));

            girlPictureBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            girlPictureBox.Image = new NonLocalizedImage(girlImage);
            girlPictureBox.Anchor = AnchorStyles.None;
            girlPictureBox.Location = new Vector2(130, -102);
            Children.Add(girlPictureBox);

            textPictureBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            textPictureBox.Image = new NonLocalizedImage(textImage);
            textPictureBox.Anchor = AnchorStyles.None;
            textPictureBox.Location = new Vector2(0, -50);
            Children.Add(textPictureBox);

            episodeTitle = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            episodeTitle.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            episodeTitle.Text = gameServices.UIServices.ContentProvider.GetText("UI_EpisodeName");
            episodeTitle.Color = Color.White;
            episodeTitle.Anchor = AnchorStyles.None;
            episodeTitle.Location = new Vector2(0, 125);
            // The caption box spans the text image's width, so its centered text sits under the
            // title.
            episodeTitle.TextAreaSize = new SyroZo.Utilities.Core.Size(textImage.Size.Width, 50);
            episodeTitle.Format.LineAlignment = TextAlignment.Center;
            episodeTitle.Format.VerticalAlignment = TextAlignment.Center;
            // Starts transparent, and only OnUpdate reveals it.
            episodeTitle.Opacity = 0;
            Children.Add(episodeTitle);
            
        }
    }
}
