/*
 * Shows an animated loading screen while the game state manager reports that a scene is being
 * loaded or exited, and fades it out after that. On the first frame of a loading period the
 * effect, speech and music audio categories are stopped. The form then becomes visible at zero
 * opacity, and on later frames it raises opacity and advances a shared animation clock. When
 * loading ends it lowers opacity while still animating, then hides itself and resets the clock
 * once opacity reaches zero. All controls are built once in the constructor. The animation is
 * derived from the clock alone: a spinning planet and cloud layer, a pulsing loading text, and
 * three moons orbiting the planet.
 */
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using FreedomQuest.Common.Logic;
using Microsoft.Xna.Framework.Audio;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Configuration;


namespace FreedomQuest.Common.UI
{
    public class LoadingForm : Form
    {
        GameStateManager gameStateManager;
        GameServices gameServices;
        /// <summary>
        /// Seconds of animation since the form last became visible. It drives every rotation, orbit
        /// and the text pulse, and is reset to zero when the fade-out completes.
        /// </summary>
        float time;
        /// <summary>
        /// Whether the previous update saw a loading or exiting state, so that the first frame of a
        /// new loading period can be detected.
        /// </summary>
        bool wasLoadingInPreviousFrame;

        GraphicalPictureBox backgroundImage;
        GraphicalPictureBox planet;
        private GraphicalPictureBox clouds;
        GraphicalPictureBox[] moons = new GraphicalPictureBox[3];
        /// <summary>
        /// Per-moon orbit radius in layout units, indexed like moons; these three arrays must keep
        /// the same length as moons.
        /// </summary>
        float[] distances = new float[] { 400, 350, 300 };
        /// <summary>
        /// Per-moon starting angle in radians, so the moons start spread around the planet rather
        /// than stacked.
        /// </summary>
        float[] timeOffsets = new float[] { 0, 2.0f, 3.5f };
        /// <summary>
        /// Per-moon angular speed in radians per second; a negative value orbits in the opposite
        /// direction.
        /// </summary>
        float[] timeSpeeds = new float[] { -0.25f, 0.4f, -0.15f };
        GraphicalTextBox textBox;


        public LoadingForm(GameStateManager gameStateManager, GameServices gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;
            Initialize();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // The screen shows only while the game has not ended and the state is loading or
            // exiting a scene; any other case runs the fade-out branch.
            if (!gameStateManager.GameEnded &&
                (gameStateManager.CurrentGameState == GameStates.LoadingNewScene ||
                gameStateManager.CurrentGameState == GameStates.ExitingCurrentScene))
            {
                // Audio is stopped once, on the first loading frame, not on every frame of the
                // loading period.
                if (!wasLoadingInPreviousFrame)
                {
                    gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Stop();
                    gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Stop();
                    gameServices.AudioServices.AudioCategories[AudioCategories.Music].Stop();
                }

                // The first loading frame only makes the form visible at zero opacity, so the form
                // always fades in from fully transparent; fading and animation start on the next
                // frame.
                if (!IsVisible)
                {
                    Opacity = 0;
                    IsVisible = true;
                }
                else
                {
                    // Opacity rises by the elapsed seconds, so reaching 1 takes one second of
                    // loading.
                    Opacity += elapsedTime;
                    time += elapsedTime;
                    UpdateBackgroundAnimation(elapsedTime);
                }
            }
            else
            {
                if (IsVisible)
                {
                    // Fade-out runs at the same rate as fade-in, and the animation keeps running
                    // so the picture does not freeze while it fades.
                    Opacity -= elapsedTime;
                    time += elapsedTime;
                    UpdateBackgroundAnimation(elapsedTime);
                    // Testing against float.Epsilon catches the frame where opacity reaches zero
                    // or drops below it. Resetting time makes the next loading screen start its
                    // animation from the beginning.
                    if (Opacity <= float.Epsilon)
                    {
                        time = 0;
                        Opacity = 0;
                        IsVisible = false;
                    }
                }
            }
            // Recorded after both branches so that the next update can tell whether loading has
            // just begun.
            wasLoadingInPreviousFrame = gameStateManager.CurrentGameState == GameStates.LoadingNewScene ||
                gameStateManager.CurrentGameState == GameStates.ExitingCurrentScene;
        }

        /// <summary>
        /// Every animated value is computed from the shared time instead of being accumulated per
        /// frame, so each pose depends only on how long the form has been shown.
        /// </summary>
        private void UpdateBackgroundAnimation(float elapsedTime)
        {
            // Maps sin(3·time) from [-1, 1] to [0, 1], so the text pulses with a period of 2π/3,
            // about 2.1 seconds.
            textBox.Opacity = (1 + (float)Math.Sin(time * 3)) / 2;
            // The planet turns at 0.07 and the front clouds at 0.03 per second, so the clouds
            // drift relative to the planet; after 10 seconds the angles are 0.7 and 0.3.
            planet.RotationAngle = time * 0.07f;
            clouds.RotationAngle = time * 0.03f;
            Vector2 planetLocation = planet.CurrentLocation;
            for (int i = 0; i < moons.Length; i++)
            {
                float distance = distances[i];
                // Example: moon 1 at time 2 has angle 2·0.4 + 2.0 = 2.8 radians. Cos 2.8 ≈ -0.94
                // and sin 2.8 ≈ 0.33, so its offset at distance 350 is about (-329, 117).
                float angle = time * timeSpeeds[i] + timeOffsets[i];
                Vector2 moonPlanetLocation = new Vector2(distance * (float)Math.Cos(angle),
                    distance * (float)Math.Sin(angle));
                Vector2 newMoonLocation = planetLocation + moonPlanetLocation;
                // The whole Y coordinate, planet position included, is divided by the planet's
                // global scale, so the orbit is squashed or stretched vertically whenever that
                // scale is not 1.
                newMoonLocation.Y /= planet.GlobalScale;
                moons[i].Location = newMoonLocation;
            }
        }

        /// <summary>
        /// Lays out every control against a 1280×720 layout. ZOrder sets the layering: background
        /// 0, planet 1, back clouds 2, then moons and front clouds, with the loading text at 10 and
        /// the bottom hint bar at 20 and 21.
        /// </summary>
        private void Initialize()
        {
            OriginalResolution = new Size(1280, 720);
            Opacity = 0;
            backgroundImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            backgroundImage.Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Background");
            backgroundImage.Anchor = AnchorStyles.Center;
            backgroundImage.ZOrder.RelativeValue = 0;
            Controls.Add(backgroundImage);

            planet = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            planet.Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Planet");
            // Centring on the image midpoint makes RotationAngle spin the planet around its
            // middle; each cloud layer and moon is centred the same way.
            planet.Center = new Vector2(planet.Image.Value.Size.Width / 2, planet.Image.Value.Size.Height / 2);
            planet.OverrideSizeToZero = true;
            planet.Anchor = AnchorStyles.Center;
            planet.ZOrder.RelativeValue = 1;
            Controls.Add(planet);

            // A second, unrotating copy of the cloud image, turned by -1.5 radians, sits behind
            // the rotating clouds so the two layers start out of alignment.
            GraphicalPictureBox backClouds = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            backClouds.Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Clouds");
            backClouds.Center = new Vector2(backClouds.Image.Value.Size.Width / 2, backClouds.Image.Value.Size.Height / 2);
            backClouds.OverrideSizeToZero = true;
            backClouds.Anchor = AnchorStyles.Center;
            backClouds.ZOrder.RelativeValue = 2;
            backClouds.RotationAngle = -1.5f;
            Controls.Add(backClouds);

            clouds = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            clouds.Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Clouds");
            clouds.Center = new Vector2(clouds.Image.Value.Size.Width / 2, clouds.Image.Value.Size.Height / 2);
            clouds.OverrideSizeToZero = true;
            clouds.Anchor = AnchorStyles.Center;
            clouds.ZOrder.RelativeValue = 3;
            Controls.Add(clouds);

            for (int i = 0; i < moons.Length; i++)
            {
                var moon = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
                // Moon images are looked up by index, so the content must contain Loading/Moon0,
                // Loading/Moon1 and Loading/Moon2.
                moon.Image = gameServices.UIServices.ContentProvider.GetImage("Loading/Moon" + i);
                moon.Center = new Vector2(moon.Image.Value.Size.Width / 2, moon.Image.Value.Size.Height / 2);
                moon.Anchor = AnchorStyles.Top;
                moon.ZOrder.RelativeValue = 5 + i;
                Controls.Add(moon);
                moons[i] = moon;
            }

            // Overrides the loop's orders of 5, 6 and 7. The third moon drops to 3 and the front
            // clouds move from 3 to 4, so the third moon passes between the two cloud layers while
            // the other moons stay in front.
            moons[2].ZOrder.RelativeValue = 3;
            clouds.ZOrder.RelativeValue = 4;

            textBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            textBox.Text = gameServices.UIServices.ContentProvider.GetText("LoadingText");
            textBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            textBox.Color = Color.LightGray;
            textBox.TextAreaSize = new Size(200, 50);
            textBox.Format.LineAlignment = TextAlignment.Near;
            textBox.Format.VerticalAlignment = TextAlignment.Near;
            textBox.Anchor = AnchorStyles.Center;
            textBox.ZOrder.RelativeValue = 10;
            Controls.Add(textBox);

            GraphicalPictureBox backHintNameBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            backHintNameBox.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/HintBackground");
            backHintNameBox.Location = new Vector2(0, 600);
            backHintNameBox.Anchor = AnchorStyles.Bottom;
            backHintNameBox.Opacity = 0.5f;
            backHintNameBox.TintColor = Color.Black;
            backHintNameBox.ZOrder.RelativeValue = 20;
            Controls.Add(backHintNameBox);

            GraphicalTextBox hintText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            hintText.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            hintText.Text = gameServices.UIServices.ContentProvider.GetText("UI_WalkthroughHint");
            hintText.Anchor = AnchorStyles.Bottom;
            hintText.Location = new Vector2(0, 600);
            hintText.TextAreaSize = new Size(1280, 40);
            hintText.Format.LineAlignment = TextAlignment.Far;
            hintText.Format.VerticalAlignment = TextAlignment.Near;
            hintText.Format.ShadowColor = new Color(0, 0, 0, 0);
            hintText.Color = new Color(190, 190, 190, 255);
            hintText.ZOrder.RelativeValue = 21;
            Controls.Add(hintText);


            GraphicalTextBox siteAddress = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
            siteAddress.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
            siteAddress.Text = gameServices.UIServices.ContentProvider.GetText("SiteAddress");
            siteAddress.Anchor = AnchorStyles.Bottom;
            siteAddress.Location = new Vector2(0, 600);
            siteAddress.TextAreaSize = new Size(1280, 40);
            siteAddress.Format.LineAlignment = TextAlignment.Far;
            siteAddress.Format.VerticalAlignment = TextAlignment.Near;
            siteAddress.Format.ShadowColor = new Color(0, 0, 0, 0);
            siteAddress.Color = new Color(128, 128, 255, 255);
            siteAddress.ZOrder.RelativeValue = 21;
            Controls.Add(siteAddress);

            // Centres the hint and the SiteAddress text as one line by measuring both widths plus
            // a 10-unit gap; this must run after Text and Font are set. Example: widths 600 and
            // 200 give a total of 810, so the hint starts at x = 235 and the second text at x =
            // 845.
            Size hintTextSize = hintText.Font.Value.MeasureText(hintText.Text.Value);
            Size siteTextSize = siteAddress.Font.Value.MeasureText(siteAddress.Text.Value);
            float Margin = 10;
            float totalWidth = hintTextSize.Width + siteTextSize.Width + Margin;
            hintText.Location = new Vector2((1280 - totalWidth) / 2, 600);
            siteAddress.Location = new Vector2(hintText.Location.X + hintTextSize.Width + Margin, 600);
        }
    }
}
