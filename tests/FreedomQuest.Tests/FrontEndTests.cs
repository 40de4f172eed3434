/*
 * Tests that drive the whole program from its start through the ProgramTest helpers and then check
 * which forms are showing and what the shared services hold. Each test either lets the program run
 * for a while or calls ReachMenu, and then steers it with pad presses. Files written under the
 * SaveFile path before ReachMenu are the storage contents that the program reads once player one
 * signs in. Most menu tests choose an item by the number of DPadDown presses: one for Options, two
 * for How To Play, three for Credits, four for Extras and five for Exit.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.UI.Extras;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Episode101;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using Xunit;

namespace FreedomQuest.Tests
{
    // The program's front end, from its start.
    public class FrontEndTests : ProgramTest
    {
        [Fact]
        public void TheProgramShowsTheTeamLogoAndIntroThenTheMainMenu()
        {
            // A second in, the logo and the user selection form are up but the menu is not, so the
            // menu only comes after both.
            Run(1);
            Assert.NotNull(Shown<TeamLogoForm>());
            Assert.NotNull(Shown<UserSelectionForm>());
            Assert.Null(Shown<MainMenuForm>());

            // By the time ReachMenu returns a menu, the logo form must be gone.
            MainMenuForm menu = ReachMenu();

            Assert.NotNull(menu);
            Assert.True(menu.Enabled);
            Assert.Null(Shown<TeamLogoForm>());
        }

        [Fact]
        public void PressingStartSignsInAndReadsTheOptionsAndUnlockablesOfTheStorageDevice()
        {
            // The volume is stored as a percentage: 37 written here must come back as 0.37f, which
            // is checked to three decimals below.
            File.WriteAllText(SaveFile("config.txt"), "[AudioOptions]\r\nMasterVolume=37\r\n");
            // Only Artwork0003 is stored, as unlocked; Artwork0004 is absent from the file and
            // must read back as locked.
            SaveDataNode unlockables = new SaveDataNode("Unlockables");
            SaveDataNode artwork = unlockables.AddChildNode("Artworks").AddChildNode("Artwork0003");
            artwork.Attributes["IsUnlocked"] = "True";
            artwork.Attributes["IsNewlyUnlocked"] = "False";
            unlockables.AddChildNode("Awards");
            unlockables.AddChildNode("CustomData");
            using (FileStream file = File.Create(SaveFile("Unlockables.dat")))
                unlockables.Save(file);

            ReachMenu();

            Assert.Equal(PlayerIndex.One, services.CurrentPlayer.PlayerIndex);
            Assert.NotNull(services.DiskServices.StorageDevice);
            Assert.Equal(0.37f, services.ConfigurationServices.GameOptions.AudioOptions.MasterVolume, 3);
            Assert.True(services.UnlockablesManager.GetArtworkById("Artwork0003").IsUnlocked);
            Assert.False(services.UnlockablesManager.GetArtworkById("Artwork0004").IsUnlocked);
        }

        [Fact]
        public void SigningOutAtTheMenuAsksForStartAgainAndReturnsToTheMenu()
        {
            MainMenuForm menu = ReachMenu();

            // Signing out must disable the same menu instance and clear CurrentPlayer; signing in
            // again re-enables that instance rather than building a new menu.
            Guide.SimulateSignOut(PlayerIndex.One);
            Run(0.5f);
            Assert.False(menu.Enabled);
            Assert.Null(services.CurrentPlayer);

            Assert.Same(menu, ReachMenu());
            Assert.True(menu.Enabled);
            Assert.Equal(PlayerIndex.One, services.CurrentPlayer.PlayerIndex);
        }

        [Fact]
        public void ContinueIsOfferedFirstWhenTheStorageDeviceHoldsLatestSaveSav()
        {
            // A LatestSave.sav that names Scene0003 is the condition for the first menu button to
            // be visible and selected once the menu opens.
            new SaveFile { CurrentSceneId = "Scene0003", GameWorldState = new SaveDataNode("World") }.SaveToFile(SaveFile("LatestSave.sav"));

            MainMenuForm menu = ReachMenu();

            Assert.Equal("Scene0003", services.SaveAndLoadServices.LatestSave.CurrentSceneId);
            Assert.True(menu.Controls.OfType<MainMenuButton>().First().IsVisible);
            Assert.True(menu.Controls.OfType<MainMenuButton>().First().IsSelected);
        }

        [Fact]
        public void NewGameAsksToConfirmThenOffersChapterOneFromTheFirstScene()
        {
            new SaveFile { CurrentSceneId = "Scene0003", GameWorldState = new SaveDataNode("World") }.SaveToFile(SaveFile("LatestSave.sav"));
            ReachMenu();

            // With a save present, one step down from the selected first button reaches New Game.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Run(0.5f);
            Assert.NotNull(Shown<NewGameConfirmationDialogBox>());
            // Left then A confirms the dialog, and right in the chapter list must select a chapter
            // whose save starts at Scene0000, not at the stored Scene0003.
            Press(Buttons.DPadLeft);
            Press(Buttons.A);
            Run(1);

            ChapterSelectionForm chapters = Shown<ChapterSelectionForm>();
            Assert.NotNull(chapters);
            Press(Buttons.DPadRight);
            Assert.Equal("Scene0000", chapters.SelectedChapter.SaveFile.CurrentSceneId);
        }

        [Fact]
        public void OptionsBackSavesTheChangedOptionsToConfigTxt()
        {
            ReachMenu();
            // No config.txt is written first, so the option is read back as off before the change.
            Assert.False(GameOptions.Load(SaveFile("config.txt")).ShowHearingImpairedHints);
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Run(1);
            Assert.NotNull(Shown<OptionsForm>());

            // The first row (hearing-impaired hints: the content has no language images) goes on.
            Press(Buttons.DPadRight);
            // B both closes the options form and writes config.txt; the file is reloaded to prove
            // the write.
            Press(Buttons.B);
            Run(1);

            Assert.Null(Shown<OptionsForm>());
            Assert.True(GameOptions.Load(SaveFile("config.txt")).ShowHearingImpairedHints);
        }

        [Fact]
        public void HowToPlayShowsTheGuideAndBackCloses()
        {
            ReachMenu();
            Press(Buttons.DPadDown, 2);
            Press(Buttons.A);
            Run(1);
            Assert.NotNull(Shown<HowToPlayForm>());

            Press(Buttons.B);
            Run(1.5f);
            Assert.Null(Shown<HowToPlayForm>());
        }

        [Fact]
        public void CreditsShowAndBackCloses()
        {
            ReachMenu();
            Press(Buttons.DPadDown, 3);
            Press(Buttons.A);
            Run(1.5f);
            Assert.NotNull(Shown<CustomCreditsForm>());

            Press(Buttons.B);
            Run(1.5f);
            Assert.Null(Shown<CustomCreditsForm>());
        }

        [Fact]
        public void ExtrasBrowseTheArtworksAndBackSavesUnlockablesDat()
        {
            ReachMenu();
            Press(Buttons.DPadDown, 4);
            Press(Buttons.A);
            Run(1.5f);
            Assert.NotNull(Shown<ExtrasForm>());

            // The artworks are the rows under the awards; A examines one, right shows the next.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Run(1.5f);
            UnlockableExamineForm examine = Shown<UnlockableExamineForm>();
            Assert.Same(services.UnlockablesManager.Artworks[0], examine.Unlockable);
            Press(Buttons.DPadRight);
            Assert.Same(services.UnlockablesManager.Artworks[1], examine.Unlockable);
            Press(Buttons.B);
            Run(1.5f);
            // Closing the examine form must not yet write Unlockables.dat; only leaving Extras
            // does, as the next check shows.
            Assert.False(File.Exists(SaveFile("Unlockables.dat")));

            Press(Buttons.B);
            Run(1.5f);
            Assert.Null(Shown<ExtrasForm>());
            Assert.True(File.Exists(SaveFile("Unlockables.dat")));
        }

        [Fact]
        public void ExitEndsGameRun()
        {
            ReachMenu();
            Press(Buttons.DPadDown, 5);
            // A is held for exactly one tick and then released, so Exit sees a single press.
            TestGame.Hold(Buttons.A);
            game.Tick();
            TestGame.Hold(0);

            // game.Run runs on another task and must return within ten seconds, which only happens
            // if Exit ended the game loop.
            Assert.True(Task.Run(() => game.Run()).Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void TheMenuHintsToBuyWhileTheGameIsATrial()
        {
            MainMenuForm menu = ReachMenu();
            // The expected text comes from the content provider's guide text, so the check does
            // not depend on the wording.
            string buyNow = services.UIServices.ContentProvider.GetGuideText("BuyNow").Value;
            Assert.True(ShowsText(menu, buyNow));

            try
            {
                // The finally block puts trial mode back on, so later tests still start in a
                // trial.
                Guide.SimulateTrialMode = false;
                Run(0.1f);
                Assert.False(ShowsText(menu, buyNow));
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
