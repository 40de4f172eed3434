using System;
using System.IO;
using FreedomQuest.Common.Services;
using FreedomQuest.Episode101;
using FreedomQuest.Episode101.MiniGames;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

// The tests share the game's Content folder, which each writes before starting the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreedomQuest.Tests
{
    public class EpisodeTests
    {
        private static void WriteContent(string assetFile, string text)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", assetFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // The game's services with a signed-in player, on the least content they start with and the
        // texts the mini-games show.
        private static GameServices StartGame()
        {
            WriteContent("UI/Fonts/Symbols/SymbolFont.xml", "<SymbolFontData />");
            WriteContent("UI/Fonts/SmallFont.xml", "<Font />");
            WriteContent("UI/Fonts/BigFont.xml", "<Font />");
            string entries = "";
            foreach (string id in new[] { "Guides_AllControllers_ChangeNumPadChoice", "Guides_AllControllers_MiniGameBack",
                "Guides_AllControllers_ContinuePlaying", "Guides_AllControllers_BuyNow", "TrialRoadBlock_Title", "TrialRoadBlock_Reason1",
                "TrialRoadBlock_Reason2", "TrialRoadBlock_Reason3", "TrialRoadBlock_Reason4", "TrialRoadBlock_Reason5" })
                entries += "<Entry Key=\"" + id + "\">" + id + "</Entry>";
            WriteContent("String Tables/neutral.xml", "<StringTable>" + entries + "</StringTable>");
            Game game = new Game();
            GameServices services = new GameServices(game, new GraphicsDeviceManager(game));
            Guide.ShowSignIn(1, false);
            services.CurrentPlayer = Gamer.SignedInGamers[PlayerIndex.One];
            return services;
        }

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
            {
                services.InputServices.GetState();
                services.UIServices.Screen.Update(0.1f);
            }
        }

        // One press of the pad: the game reads a key as pressed on the frame it is let go.
        private static void Press(GameServices services, Buttons button)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(button), new GamePadDPad()));
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
        }

        private static void PressDPad(GameServices services, ButtonState up, ButtonState down, ButtonState left, ButtonState right)
        {
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad(up, down, left, right)));
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
        }

        // On the number panel: enters the 1 key, where the cursor starts, then goes to Accept and
        // presses it.
        private static void EnterOneAndAccept(GameServices services)
        {
            Press(services, Buttons.A);
            PressDPad(services, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
            PressDPad(services, ButtonState.Released, ButtonState.Pressed, ButtonState.Released, ButtonState.Released);
            PressDPad(services, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            Press(services, Buttons.A);
        }

        [Fact]
        public void TheFactoryBuildsTheEpisodesSceneAndItemClassesById()
        {
            WriteContent("Items/Definitions/MechanicalFly2.xml", "<GameObjectData><ItemProperties><Id>MechanicalFly2</Id></ItemProperties>" +
                "<PhysicalAttributes><CollisionType>NoCollision</CollisionType></PhysicalAttributes></GameObjectData>");
            CustomGameEntityFactory factory = new CustomGameEntityFactory(StartGame(), null);

            Assert.IsType<Episode101.Scenes.Scene0011>(factory.CreateScene("scene0011"));
            Assert.IsType<Episode101.Items.MechanicalFly2>(factory.CreateItem("MechanicalFly2"));
        }

        [Fact]
        public void TheNumberPanelClosesOnTheRightCode()
        {
            GameServices services = StartGame();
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
            GameServices services = StartGame();
            NumberPanelForm panel = Show(services, new NumberPanelForm(services, new[] { NumberPanelButtons.Button2 }, false));

            EnterOneAndAccept(services);
            Run(services, 2.5f);

            Assert.False(panel.IsClosed);
            Assert.Equal(-1, panel.EnteredCorrectCombinationIndex);
        }

        [Fact]
        public void TheJunctionBoxPowersThePortalDoorOnlyThroughItsSwitches()
        {
            GameServices services = StartGame();
            PortalJunctionBoxForm junctionBox = Show(services, new PortalJunctionBoxForm(services));

            // The cursor starts on the left start switch; the one above it carries the power.
            PressDPad(services, ButtonState.Pressed, ButtonState.Released, ButtonState.Released, ButtonState.Released);
            Press(services, Buttons.A);
            Run(services, 1);
            for (int i = 0; i < 3; i++)
                PressDPad(services, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            Press(services, Buttons.A);
            Run(services, 0.1f);
            Assert.False(junctionBox.IsClosed);

            // Three more quarter turns bring the switch back and the portal door button lights.
            for (int i = 0; i < 3; i++)
                PressDPad(services, ButtonState.Released, ButtonState.Released, ButtonState.Pressed, ButtonState.Released);
            for (int i = 0; i < 3; i++)
            {
                Press(services, Buttons.A);
                Run(services, 1);
            }
            for (int i = 0; i < 3; i++)
                PressDPad(services, ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Pressed);
            Press(services, Buttons.A);
            Run(services, 0.1f);

            Assert.True(junctionBox.IsClosed);
            Assert.Equal(PortalJunctionBoxForm.ExitReasons.PortalDoor, junctionBox.ExitReason);
        }

        [Fact]
        public void TheTrialRoadBlockShowsOnlyWhileTheGameIsATrial()
        {
            GameServices services = StartGame();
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
