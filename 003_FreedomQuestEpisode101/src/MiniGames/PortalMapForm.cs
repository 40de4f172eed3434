/*
 * Makes a centred map picture pulse over a background image by driving its opacity from
 * four-octave Perlin noise. The form is laid out against a 1280×720 design size. Initialize builds
 * the picture control and the noise generator once. Each update then moves the noise phase on with
 * time and samples it to set the opacity.
 */
using System;

using Microsoft.Xna.Framework;

using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using SyroZo.Utilities.NoiseGeneration;

using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using SyroZo.SceneManagement;

namespace FreedomQuest.Episode101.MiniGames
{
    class PortalMapForm : BaseMiniGameForm
    {
        private GameServices gameServices;

        private GraphicalPictureBox mapPicture;
        private AdvancedNoiseGenerator noise;

        #region Construction...

        public PortalMapForm(GameServices gameServices)
            : base(gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        #endregion // Construction...

        #region Overriden methods...

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // new Vector3(float) puts the same value in all three components, so the phase drifts
            // along each axis at 0.2 units per second; after 5 seconds it has moved by (1, 1, 1).
            noise.Phase += new Vector3(elapsedTime * 0.2f);
            // Sampling always at the origin while the phase moves turns the noise into a smooth
            // signal over time. The absolute value keeps opacity at 0.5 or above, e.g. a sample X
            // of -0.3 gives 0.8.
            mapPicture.Opacity = 0.5f + (float)Math.Abs(noise.GetSample(Vector3.Zero).X);
        }

        #endregion // Overriden methods...

        #region Private methods...

        private void Initialize()
        {
            OriginalResolution = new Size(1280, 720);

            BackgroundImage = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Portal Map/Background");

            mapPicture = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            mapPicture.Image = gameServices.UIServices.ContentProvider.GetImage("Mini-Games/Portal Map/Map");
            mapPicture.Anchor = AnchorStyles.Center;
            mapPicture.ZOrder.RelativeValue = 1;
            Controls.Add(mapPicture);

            noise = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noise.Octaves = 4;
            noise.Frequency = 6.0f;
            noise.Amplitude = 1.0f;
            noise.Persistence = 0.5f;
        }

        #endregion // Private methods...
    }
}
