/*
 * Shows a ring image with a coloured glow that flashes when a numbered panel button is passed to
 * Blink and fades out over a third of a second. Initialize builds the background and glow picture
 * boxes. Blink resets the timer and picks the tint, and each update derives the glow's opacity
 * from the elapsed time.
 */
using System;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;

namespace FreedomQuest.Episode101.MiniGames
{
    class HearingRing : CollectionControl
    {
        #region Fields
        private GameServices gameServices;
        private GraphicalPictureBox glow;
        /// <summary>
        /// Starts at 1 so the first update computes opacity 0 and the glow stays hidden until
        /// Blink.
        /// </summary>
        private float time = 1.0f;
        #endregion
        #region Constructors
        public HearingRing(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion
        #region Public Methods
        public void Blink(NumberPanelButtons button)
        {
            // The accept button has no colour and is ignored here; GetButtonColor would throw for
            // it.
            if (button == NumberPanelButtons.ButtonAccept) return;
            time = 0.0f;
            glow.TintColor = GetButtonColor(button);
            glow.Opacity = 0.0f;
        }
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            time += elapsedTime;
            // Opacity is 1 - clamp(3 × time): 0.1 seconds after Blink it is 0.7, and from a third
            // of a second on it is 0.
            float t = MathHelper.Clamp(time * 3.0f, 0, 1);
            glow.Opacity = 1f - t;
        }
        #endregion
        #region Private Methods
        private void Initialize()
        {
            GraphicalPictureBox background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            background.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/HearingRing/Background");
            background.ZOrder.RelativeValue = 0;
            this.Children.Add(background);

            glow = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            glow.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/HearingRing/Glow");
            // The glow sits one relative Z step above the background.
            glow.ZOrder.RelativeValue = 1;
            glow.Opacity = 0.0f;
            this.Children.Add(glow);
        }
        /// <summary>
        /// Maps buttons 0 to 6 onto red, orange, yellow, green, cyan, blue and magenta; any other
        /// value throws.
        /// </summary>
        private Microsoft.Xna.Framework.Graphics.Color GetButtonColor(NumberPanelButtons button)
        {
            switch (button)
            {
                case NumberPanelButtons.Button0: return Microsoft.Xna.Framework.Graphics.Color.Red;
                case NumberPanelButtons.Button1: return Microsoft.Xna.Framework.Graphics.Color.Orange;
                case NumberPanelButtons.Button2: return Microsoft.Xna.Framework.Graphics.Color.Yellow;
                case NumberPanelButtons.Button3: return Microsoft.Xna.Framework.Graphics.Color.Green;
                case NumberPanelButtons.Button4: return new Microsoft.Xna.Framework.Graphics.Color(0, 255, 255);
                case NumberPanelButtons.Button5: return Microsoft.Xna.Framework.Graphics.Color.Blue;
                case NumberPanelButtons.Button6: return new Microsoft.Xna.Framework.Graphics.Color(255, 0, 255);
                default: throw new ApplicationException("Invalid button type.");
            }
        }
        #endregion
    }
}
