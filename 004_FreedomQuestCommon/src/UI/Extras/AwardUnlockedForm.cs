/*
 * Queues awards as they are unlocked and shows them on an update where neither popup is visible:
 * one award in the single-award control, or up to five at a time in the multiple-award control.
 * The form subscribes to the unlock event on its first update rather than in the constructor, so
 * awards unlocked before that update never reach the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Extras;

namespace FreedomQuest.Common.UI.Extras
{
    class AwardUnlockedForm : Form
    {
        private GameServices gameServices;
        private AnAwardUnlockedControl anAwardUnlockedControl;
        private MultipleAwardsUnlockedControl multipleAwardsUnlockedControl;

        private bool firstTime = true;

        /// <summary>
        /// Pending awards in unlock order; OnAwardUnlocked appends and OnUpdate takes from the
        /// front.
        /// </summary>
        private List<Award> achivementsToShow = new List<Award>();

        public AwardUnlockedForm(GameServices gameServices)
        {
            this.gameServices = gameServices;

            Initialize();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // Subscribes only once, because the flag is cleared before the handler is attached.
            if (firstTime)
            {
                firstTime = false;
                gameServices.UnlockablesManager.AwardUnlocked += OnAwardUnlocked;
            }

            // A popup counts as finished once its opacity is at or below zero, so a new batch
            // waits until both popups have reached that point.
            if (multipleAwardsUnlockedControl.Opacity <= 0f && anAwardUnlockedControl.Opacity <= 0f)
            {
                // Example: with 7 queued, this update shows awards 0 to 4 and leaves 2, which the
                // next idle update shows together; with 6 queued, the one left over goes to the
                // single-award control.
                if (achivementsToShow.Count > 1)
                {
                    if (achivementsToShow.Count <= 5)
                    {
                        multipleAwardsUnlockedControl.Show(achivementsToShow);
                        achivementsToShow.Clear();
                    }
                    else
                    {
                        List<Award> achievementsToShow2 = new List<Award>();
                        for (int achievementIndex = 0; achievementIndex < 5; achievementIndex++)
                        {
                            achievementsToShow2.Add(achivementsToShow[achievementIndex]);
                        }
                        multipleAwardsUnlockedControl.Show(achievementsToShow2);
                        // Drops exactly the five just shown, so the rest keep their order for
                        // later updates.
                        achivementsToShow.RemoveRange(0, 5);
                    }
                }
                else if (achivementsToShow.Count == 1)
                {
                    anAwardUnlockedControl.Show(achivementsToShow[0]);
                    achivementsToShow.Clear();
                }
            }

            base.OnUpdate(elapsedTime);
        }

        private void OnAwardUnlocked(object sender, AwardUnlockedEventArgs e)
        {
            achivementsToShow.Add(e.Award);
        }

        private void Initialize()
        {
            // Control locations below are in this 1280 by 720 layout, where 640 is the horizontal
            // center.
            OriginalResolution = new Size(1280, 720);

            anAwardUnlockedControl = new AnAwardUnlockedControl(gameServices);
            anAwardUnlockedControl.Location = new Microsoft.Xna.Framework.Vector2(640, 330);
            anAwardUnlockedControl.Anchor = AnchorStyles.Bottom;
            this.Controls.Add(anAwardUnlockedControl);

            multipleAwardsUnlockedControl = new MultipleAwardsUnlockedControl(gameServices);
            multipleAwardsUnlockedControl.Location = new Microsoft.Xna.Framework.Vector2(640, 494);
            multipleAwardsUnlockedControl.Anchor = AnchorStyles.Bottom;
            this.Controls.Add(multipleAwardsUnlockedControl);
        }
    }
}
