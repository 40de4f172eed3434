namespace FreedomQuest.Common.UI.InGame
{
    using FreedomQuest.Common.Configuration;
    using FreedomQuest.Common.Control;
    using FreedomQuest.Common.Logic;
    using FreedomQuest.Common.Services;
    using SyroZo.GraphicalUI;
    using SyroZo.UI;
    using SyroZo.UI.Forms;
    using SyroZo.Utilities;
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// A form that is used to tell the player that he has died.
    /// </summary>
    internal class DeathForm : Form
    {
        /// <summary>
        /// The form waits one second after death, then fades in over two seconds, so it is fully
        /// opaque about three seconds after the player dies.
        /// </summary>
        private const float lagDuration = 1.0f;                 // In seconds.
        private const float blendDuration = 2f;

        private GameStateManager gameStateManager;
        private GameServices gameServices;

        private float lagTime;
        private bool completelyVisibleInPreviousFrame;
        private bool deathMusicPlayed;
        private float textTime;
        private GraphicalPictureBox backgroundImage;
        private GraphicalTextBox textBox;
        private GraphicalTextBox continueTextBox;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeathForm"/> class.
        /// </summary>
        /// <param name="gameStateManager">The game state manager.</param>
        /// <param name="gameServices">The game services container.</param>
        public DeathForm(GameStateManager gameStateManager, GameServices gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;
            this.Initialize();
        }

        /// <summary>
        /// Updates the form's state.
        /// </summary>
        /// <param name="elapsedTime">The elapsed game time in seconds.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Check if the player has died. If yes, update the opacity.
            if (this.IsPlayerIsDead && this.gameStateManager.CurrentGameState == GameStates.Playing)
            {
                // The death music plays once per death. The flag is cleared whenever the player is
                // not dead or the state is not Playing.
                if (!this.deathMusicPlayed)
                {
                    this.deathMusicPlayed = true;
                    this.gameServices.AudioServices.AudioManager.PlayCue("Music - Death");
                }

                this.lagTime += elapsedTime;

                if (this.lagTime > DeathForm.lagDuration)
                {
                    this.Opacity += elapsedTime / DeathForm.blendDuration;
                }
            }
            else
            {
                this.deathMusicPlayed = false;
                this.lagTime = 0;
                // When the condition no longer holds, the form fades out within one second.
                this.Opacity -= elapsedTime;
            }

            // Update visibility.
            if (this.Opacity > 0)
            {
                // textTime counts only while the form is visible and drives the shrinking "you
                // died" text.
                this.textTime += elapsedTime;
                this.IsVisible = true;
            }
            else
            {
                this.textTime = 0;
                this.IsVisible = false;
            }

            // No need to update if the form is invisible.
            if (!this.IsVisible)
            {
                // This is reset so that the audio stop fires again the next time the form becomes
                // fully opaque.
                this.completelyVisibleInPreviousFrame = false;
                return;
            }

            // if alpha has reached 1 for the first time we need to stop all audio.
            if (this.Opacity == 1 && !this.completelyVisibleInPreviousFrame)
            {
                // Effects, speech and music are stopped once, on the first frame at full opacity,
                // after the death cue has started playing.
                this.gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Stop();
                this.gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Stop();
                this.gameServices.AudioServices.AudioCategories[AudioCategories.Music].Stop();
            }

            // Update the text.
            this.UpdateText();

            // Check for input.
            this.CheckForInput();

            // Remember whether the form was completely visible (Opacity = 1) in this frame.
            this.completelyVisibleInPreviousFrame = this.Opacity == 1;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // All locations on this form are given in a 1280x720 layout.
            this.OriginalResolution = new Size(1280, 720);
            this.Opacity = 0;

            // Add background image.
            this.backgroundImage = new GraphicalPictureBox(this.gameServices.GraphicsServices.SceneManager);
            this.backgroundImage.Image = this.gameServices.UIServices.ContentProvider.GetImage("In-Game/Death/Background");
            this.backgroundImage.Anchor = AnchorStyles.Center;
            this.backgroundImage.ZOrder.RelativeValue = 0;
            this.Controls.Add(this.backgroundImage);

            // Add text.
            this.textBox = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.textBox.Text = this.gameServices.UIServices.ContentProvider.GetText("YouDiedText");
            this.textBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("BigFont");
            this.textBox.Color = Color.White;
            this.textBox.TextAreaSize = new Size(400, 50);
            this.textBox.Format.LineAlignment = TextAlignment.Near;
            this.textBox.Format.VerticalAlignment = TextAlignment.Near;
            this.textBox.Anchor = AnchorStyles.None;
            this.textBox.ZOrder.RelativeValue = 1;
            this.Controls.Add(this.textBox);

            // Add continue text.
            this.continueTextBox = new GraphicalTextBox(this.gameServices.GraphicsServices.SceneManager);
            this.continueTextBox.Font = this.gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            this.continueTextBox.Text = this.gameServices.UIServices.ContentProvider.GetGuideText("DeathContinue");
            this.continueTextBox.Anchor = AnchorStyles.Bottom;
            this.continueTextBox.ZOrder.RelativeValue = 2;
            this.continueTextBox.Location = new Vector2(100, 600);
            this.continueTextBox.TextAreaSize = new Size(300, 50);
            this.continueTextBox.Format.LineAlignment = TextAlignment.Far;
            this.continueTextBox.Format.VerticalAlignment = TextAlignment.Near;
            this.continueTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
            this.continueTextBox.Color = Color.White;
            this.Controls.Add(this.continueTextBox);
        }

        /// <summary>
        /// Updates the text.
        /// </summary>
        private void UpdateText()
        {
            // The scale starts at 5 and shrinks by 1 per second down to 1 after four seconds.
            // Example: at textTime 2.5 the scale is 2.5.
            float time = MathHelper.Clamp(5 - this.textTime, 1, 5);
            this.textBox.Scale = new Vector2(time);

            Vector2 origin = new Vector2(this.OriginalResolution.Width / 2, this.OriginalResolution.Height / 4);
            Vector2 variance = new Vector2(Randomizer.NextFloat(0, 20), Randomizer.NextFloat(0, 20));
            Vector2 pos = origin;
            // This keeps the scaled text area centred on (640, 180). Example: at scale 2.5 the
            // location is (640 - 500, 180 - 62.5) = (140, 117.5).
            pos.X -= this.textBox.TextAreaSize.Width * time / 2;
            pos.Y -= this.textBox.TextAreaSize.Height * time / 2;
            this.textBox.Location = pos;
        }

        /// <summary>
        /// Checks for input.
        /// </summary>
        private void CheckForInput()
        {
            // Loading a save is refused while the game is changing scenes.
            if (this.gameStateManager.CurrentGameState == GameStates.LoadingNewScene ||
                this.gameStateManager.CurrentGameState == GameStates.EnteringNewScene)
            {
                // It is not allowed to do external stuff while transitioning from one scene to another.
                return;
            }

            // The continue key is only accepted once the form is fully opaque.
            if (this.Opacity < 1)
            {
                return;
            }

            // See what actions the user requested.
            if (this.gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                // The interaction key reloads the most recent save.
                this.gameServices.SaveAndLoadServices.Load(this.gameServices.SaveAndLoadServices.LatestSave);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [player is dead].
        /// </summary>
        private bool IsPlayerIsDead
        {
            get
            {
                // A missing scene or player character counts as not dead, so the form stays
                // hidden.
                if (this.gameStateManager.CurrentScene == null || this.gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
                {
                    return false;
                }

                if (this.gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.IsDead)
                {
                    return true;
                }

                return false;
            }
        }
    }
}
