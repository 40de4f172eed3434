using System.Linq;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101;
using FreedomQuest.Episode101.MiniGames;
using FreedomQuest.Episode101.Scenes;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FreedomQuest.Tests
{
    public class EpisodeTests
    {
        // Shows the form as the game shows a mini-game, and lets it take its first frame.
        private static T Show<T>(GameServices services, T form) where T : SyroZo.UI.Forms.Form
        {
            services.UIServices.Screen.Forms.Add(form);
            Run(services, 0.01f);
            return form;
        }

        private static void Run(GameServices services, float seconds)
        {
            for (float time = 0; time < seconds; time += 0.1f)
                TestGame.Frame(services, 0.1f);
        }

        // Turns the switch under the cursor a quarter at a time, letting each turn end.
        private static void Turn(GameServices services, int times, float seconds)
        {
            for (int i = 0; i < times; i++)
            {
                TestGame.Press(services, Buttons.A);
                Run(services, seconds);
            }
        }

        // On the number panel: enters the 1 key, where the cursor starts, then goes to Accept and
        // presses it.
        private static void EnterOneAndAccept(GameServices services)
        {
            TestGame.Press(services, Buttons.A);
            TestGame.Press(services, Buttons.DPadDown);
            TestGame.Press(services, Buttons.DPadDown);
            TestGame.Press(services, Buttons.DPadRight);
            TestGame.Press(services, Buttons.A);
        }

        [Fact]
        public void TheFactoryBuildsTheEpisodesSceneAndItemClassesById()
        {
            CustomGameEntityFactory factory = new CustomGameEntityFactory(TestGame.Start(), null);

            Assert.IsType<Episode101.Scenes.Scene0011>(factory.CreateScene("scene0011"));
            Assert.IsType<Episode101.Items.MechanicalFly2>(factory.CreateItem(TestGame.ItemData("MechanicalFly2")));
        }

        [Fact]
        public void TheNumberPanelClosesOnTheRightCode()
        {
            GameServices services = TestGame.Start();
            NumberPanelForm panel = Show(services, new NumberPanelForm(services, new[] { NumberPanelButtons.Button1 }, false));

            EnterOneAndAccept(services);
            Run(services, 2.5f);

            Assert.True(panel.IsClosed);
            Assert.True(panel.ExitedBecauseOfAnEntry);
            Assert.Equal(0, panel.EnteredCorrectCombinationIndex);
        }

        [Fact]
        public void TheNumberPanelRefusesAWrongCodeAndStaysOpen()
        {
            GameServices services = TestGame.Start();
            NumberPanelForm panel = Show(services, new NumberPanelForm(services, new[] { NumberPanelButtons.Button2 }, false));

            EnterOneAndAccept(services);
            Run(services, 2.5f);

            Assert.False(panel.IsClosed);
            Assert.Equal(-1, panel.EnteredCorrectCombinationIndex);
        }

        [Fact]
        public void TheJunctionBoxPowersThePortalDoorOnlyThroughItsSwitches()
        {
            GameServices services = TestGame.Start();
            PortalJunctionBoxForm junctionBox = Show(services, new PortalJunctionBoxForm(services));

            // The cursor starts on the left start switch; the one above it carries the power.
            TestGame.Press(services, Buttons.DPadUp);
            Turn(services, 1, 1);
            TestGame.Press(services, Buttons.DPadRight, 3);
            TestGame.Press(services, Buttons.A);
            Run(services, 0.1f);
            Assert.False(junctionBox.IsClosed);

            // Three more quarter turns bring the switch back and the portal door button lights.
            TestGame.Press(services, Buttons.DPadLeft, 3);
            Turn(services, 3, 1);
            TestGame.Press(services, Buttons.DPadRight, 3);
            TestGame.Press(services, Buttons.A);
            Run(services, 0.1f);

            Assert.True(junctionBox.IsClosed);
            Assert.Equal(PortalJunctionBoxForm.ExitReasons.PortalDoor, junctionBox.ExitReason);
        }

        [Fact]
        public void TheHallJunctionBoxTurnsTheFanOnlyThroughItsSwitches()
        {
            GameServices services = TestGame.Start();
            HallJunctionBoxForm junctionBox = Show(services, new HallJunctionBoxForm(services));

            // The clockwise fan button, below the middle of the box, has no power at the start.
            TestGame.Press(services, Buttons.DPadRight, 3);
            TestGame.Press(services, Buttons.DPadDown);
            TestGame.Press(services, Buttons.A);
            Run(services, 0.1f);
            Assert.False(junctionBox.IsClosed);

            // Three quarter turns of the left switch above and left of it bring the left power
            // down to its row...
            TestGame.Press(services, Buttons.DPadUp);
            TestGame.Press(services, Buttons.DPadLeft);
            Turn(services, 3, 0.6f);

            // ...and one turn of the right switch above and right of it, then three of the one
            // below, bring the right power.
            TestGame.Press(services, Buttons.DPadRight, 2);
            Turn(services, 1, 0.6f);
            TestGame.Press(services, Buttons.DPadDown);
            Turn(services, 3, 0.6f);

            TestGame.Press(services, Buttons.DPadLeft);
            TestGame.Press(services, Buttons.A);
            Run(services, 0.1f);

            Assert.True(junctionBox.IsClosed);
            Assert.Equal(HallJunctionBoxForm.ExitReasons.FanCW, junctionBox.ExitReason);
        }

        [Fact]
        public void TheHallJunctionBoxTimesOutAMinuteAfterTheFirstTurn()
        {
            GameServices services = TestGame.Start();
            HallJunctionBoxForm junctionBox = Show(services, new HallJunctionBoxForm(services));

            // Turning the switch right of the start switch starts the clock.
            TestGame.Press(services, Buttons.DPadRight);
            TestGame.Press(services, Buttons.A);
            Run(services, 55);
            Assert.False(junctionBox.IsClosed);

            Run(services, 10);

            Assert.True(junctionBox.IsClosed);
            Assert.Equal(HallJunctionBoxForm.ExitReasons.TimeOut, junctionBox.ExitReason);
        }

        [Fact]
        public void ThePortalMapClosesOnBack()
        {
            GameServices services = TestGame.Start();
            PortalMapForm portalMap = Show(services, new PortalMapForm(services));
            Assert.False(portalMap.IsClosed);

            TestGame.Press(services, Buttons.B);

            Assert.True(portalMap.IsClosed);
        }

        // The lab cut scene plays the panel's code with the hint form over it.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheLabHintShowsTheHearingRingOnlyWithHearingImpairedHints(bool showHints)
        {
            GameServices services = TestGame.Start();
            services.ConfigurationServices.GameOptions.ShowHearingImpairedHints = showHints;

            new NumberPanelCode(new[] { NumberPanelButtons.Button1 }).Play(services, null);
            Run(services, 0.1f);

            LabCutSceneHintForm hint = services.UIServices.Screen.Forms.OfType<LabCutSceneHintForm>().Single();
            Assert.Equal(showHints, hint.Controls.OfType<HearingRing>().Single().IsVisible);
        }

        [Fact]
        public void TheTrialRoadBlockShowsOnlyWhileTheGameIsATrial()
        {
            GameServices services = TestGame.Start();
            TrialRoadBlockForm roadBlock = Show(services, new TrialRoadBlockForm(services, false));
            Assert.True(roadBlock.IsVisible);

            try
            {
                Guide.SimulateTrialMode = false;
                Run(services, 0.1f);
                Assert.False(roadBlock.IsVisible);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
