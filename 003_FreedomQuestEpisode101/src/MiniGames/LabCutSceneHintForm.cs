/*
 * A transparent form laid out at 1280x720 that holds a hearing ring for the lab cut scene and
 * forwards Blink calls to it. While Enabled it stays fully opaque. Once Enabled is cleared it
 * fades and takes itself off the screen's form list.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using SyroZo.UI.Forms;
using FreedomQuest.Common.UI.MainMenu;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Episode101.MiniGames
{
    class LabCutSceneHintForm : Form
    {
        private GameServices gameServices;

        private HearingRing hearingRing;

        public bool Enabled
        {
            get;
            set;
        }

        public LabCutSceneHintForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Clearing Enabled lowers Opacity by the elapsed seconds each frame, from 1.0 over
            // about one second. The form is removed from the screen's forms when Opacity equals 0.
            if (Enabled)
            {
                Opacity = 1.0f;
            }
            else
            {
                Opacity -= elapsedTime;

                if (Opacity == 0)
                {
                    gameServices.UIServices.Screen.Forms.Remove(this);
                }
            }
        }

        public void Blink(NumberPanelButtons button)
        {
            hearingRing.Blink(button);
        }

        private void Initialize()
        {
            this.OriginalResolution = new Size(1280, 720);
            // Starts invisible, so nothing shows until Enabled is set and the next update raises
            // Opacity to 1.
            this.Opacity = 0;

            hearingRing = new HearingRing(gameServices);
            hearingRing.Location = new Vector2(517, 374);
            hearingRing.Anchor = AnchorStyles.Top;
            // The ring is shown only when the hearing-impaired hints option is on; Blink still
            // reaches it either way.
            hearingRing.IsVisible = gameServices.ConfigurationServices.GameOptions.ShowHearingImpairedHints;
            hearingRing.ZOrder.RelativeValue = 2;

            Controls.Add(hearingRing);
        }
    }
}
