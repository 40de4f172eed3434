/*
 * Plays a short logo intro animation built from five picture boxes on a fixed 662 x 204 area.
 * Every OnUpdate advances one clock. Each part's position, scale or opacity is computed directly
 * from that clock rather than accumulated, so a large elapsed step lands on the right frame. The
 * clock starts at -1, which gives a one-second pause before anything moves; after that, the pieces
 * slide, grow and fade in stages.
 */
#region Using Statements
using FreedomQuest.Common.Services;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using System;
#endregion

namespace FreedomQuest.Common.UI
{
    /// <summary>
    /// The team logo form.
    /// </summary>
    class TeamLogoControl : CollectionControl
    {
        #region Fields

        GameServices gameServices;
        
        GraphicalPictureBox ribbon;
        GraphicalPictureBox a;
        GraphicalPictureBox fi;
        GraphicalPictureBox ction;
        GraphicalPictureBox games;

        /// <summary>
        /// Durations in seconds of the first and second stages, and the upper clamp for the last
        /// stage.
        /// </summary>
        const float actionBlendTime = 1.0f;
        const float fiBlendTime = 2.0f;
        const float gamesBlendTime = 3.0f;

        /// <summary>
        /// The negative start delays the animation: every clamped amount stays at zero until the
        /// clock passes 0 (0.5 for fi).
        /// </summary>
        float time = -1.0f;

        /// <summary>
        /// Locations are in the control's own coordinates; ribbon and fi add their Center to these
        /// values.
        /// </summary>
        Vector2 ribbonFinalLocation = new Vector2(1, 50);

        Vector2 aInitialLocation = new Vector2(85, 50);
        Vector2 aFinalLocation = new Vector2(1, 50);

        Vector2 fiFinalLocation = new Vector2(84, 0);

        Vector2 ctionInitialLocation = new Vector2(175, 50);
        Vector2 ctionFinalLocation = new Vector2(258, 50);
        
        Vector2 gamesFinalLocation = new Vector2(282, 0);

        #endregion

        #region Initialization

        public TeamLogoControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        #endregion

        #region Control Overrides

        public override SyroZo.Utilities.Core.Size Size
        {
            get
            {
                return new SyroZo.Utilities.Core.Size(662, 204);
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // Advance the animation time
            time += elapsedTime;

            // Move A to the left and ction to the right
            float a1Amount = MathHelper.Clamp(time, 0.0f, actionBlendTime) / actionBlendTime;
            // The square root eases the motion out. A quarter of the way through the stage the
            // amount is already 0.5, so a is at x 43, halfway between 85 and 1.
            a1Amount = (float)Math.Sqrt(a1Amount);
            a.Location = Vector2.Lerp(aInitialLocation, aFinalLocation, a1Amount);
            ction.Location = Vector2.Lerp(ctionInitialLocation, ctionFinalLocation, a1Amount);
            // The ribbon widens from 75 % to full width as the same amount goes from 0 to 1.
            ribbon.Scale = new Vector2(0.75f + a1Amount * 0.25f, 1.0f);

            // Scale up Fi text and fade in
            float fi1Amount = MathHelper.Clamp(time - 0.5f, 0.0f, fiBlendTime) / fiBlendTime;
            // This stage starts half a second after the first and lasts fiBlendTime. At clock 1.5
            // the raw amount is 0.5, which eases to about 0.71 for opacity and about 0.85 for
            // scale.
            fi1Amount = (float)Math.Sqrt(fi1Amount);
            fi.Opacity = fi1Amount;
            fi.Scale = new Vector2(0.5f + fi1Amount / 2);

            // This stage begins once fi's stage has finished, at 2.5 seconds on the clock (3.5
            // seconds after the first update); the clamped seconds since then are assigned
            // directly as the opacity.
            float games1Amount = MathHelper.Clamp(time - 0.5f - fiBlendTime, 0.0f, gamesBlendTime);
            games.Opacity = games1Amount;

            base.OnUpdate(elapsedTime);
        }
        #endregion

        #region Private Helpers

        void Initialize()
        {
            var scene = gameServices.GraphicsServices.SceneManager;

            // Ribbon
            ribbon = new GraphicalPictureBox(scene);
            ribbon.Image = gameServices.UIServices.ContentProvider.GetImage("Logo/Team Logo/Ribbon");
            // Center is the image midpoint, and Location adds that same midpoint to the final
            // location; the two lines go together, and fi follows the same pattern.
            ribbon.Center = new Vector2(ribbon.Image.Value.Size.Width / 2, ribbon.Image.Value.Size.Height / 2);
            ribbon.Location = ribbonFinalLocation + ribbon.Center;
            ribbon.ZOrder.RelativeValue = 0;
            Children.Add(ribbon);

            // FI
            fi = new GraphicalPictureBox(scene);
            fi.Image = gameServices.UIServices.ContentProvider.GetImage("Logo/Team Logo/fi");
            fi.Center = new Vector2(fi.Image.Value.Size.Width / 2, fi.Image.Value.Size.Height / 2);
            fi.Location = fiFinalLocation + fi.Center;
            fi.ZOrder.RelativeValue = 1;
            // fi starts invisible; its opacity only rises after clock 0.5.
            fi.Opacity = 0.0f;
            Children.Add(fi);

            // A
            a = new GraphicalPictureBox(scene);
            a.Image = gameServices.UIServices.ContentProvider.GetImage("Logo/Team Logo/a");
            // a and ction start at their initial locations without a Center offset, and OnUpdate
            // moves them to their final locations.
            a.Location = aInitialLocation;
            a.ZOrder.RelativeValue = 2;
            Children.Add(a);
            
            // ction
            ction = new GraphicalPictureBox(scene);
            ction.Image = gameServices.UIServices.ContentProvider.GetImage("Logo/Team Logo/ction");
            ction.Location = ctionInitialLocation;
            ction.ZOrder.RelativeValue = 3;
            Children.Add(ction);

            // games
            games = new GraphicalPictureBox(scene);
            games.Image = gameServices.UIServices.ContentProvider.GetImage("Logo/Team Logo/games");
            games.Location = gamesFinalLocation;
            games.ZOrder.RelativeValue = 4;
            games.Opacity = 0.0f;
            Children.Add(games);
        }
        #endregion
    }
}
