/*
 * Plays the game through its story and gameplay events, starting each test in a scene through the
 * inherited ProgramTest helpers. Each test drives pad one with presses, held sticks and triggers
 * and timed play, then asserts on the story manager's state, the forms on screen, what characters
 * hold, the unlockables and the files in the save folder. Start records the scene and player that
 * the Scene0006 tests reach into, so it must run before anything uses them. Trial mode is a static
 * switch on Guide, so the bought-game test restores it to true in its finally block.
 */
using System.IO;
using System.Linq;
using FreedomQuest.Common.AI;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Story;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.UI.Extras;
using FreedomQuest.Common.UI.InGame;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Episode101.MiniGames;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.Items;
using Tools.GameTypes.GameObjects.Physics;
using Xunit;

namespace FreedomQuest.Tests
{
    // The story and events in play, on the tests' own level content: Scene0006 holds the player
    // (Tag, with a box in his inventory) facing the mechanic, and the locator of artwork 1 behind
    // him; the story file (Content/Story.xml) has the mechanic's talk event.
    public class StoryTests : ProgramTest
    {
        /// <summary>
        /// Captured by Start; the death test compares the current scene against it to tell that a
        /// reload built a new scene object.
        /// </summary>
        private Scene scene;
        private Character player;

        /// <summary>
        /// Every Scene0006 test calls this first. The half second of play lets the scene run before
        /// any input is sent.
        /// </summary>
        private void Start()
        {
            ContinueInto("Scene0006");
            scene = gameStateManager.CurrentScene;
            player = scene.Characters.PlayerCharacter;
            Play(0.5f);
        }

        /// <summary>
        /// Resolves a key through the UI content provider, so assertions compare against the
        /// localized text and not a literal.
        /// </summary>
        private string Text(string key)
        {
            return services.UIServices.ContentProvider.GetText(key).Value;
        }

        private DialogForm Dialogs
        {
            // Single throws when there is no DialogForm on screen or more than one, so every use
            // of this property also asserts that exactly one is shown.
            get { return services.UIServices.Screen.Forms.OfType<DialogForm>().Single(); }
        }

        // Talks to the mechanic and dismisses his obstructive first line.
        private void TalkAndDismissTheFirstLine()
        {
            // A is the interaction button; the obstructive dialog may take some frames to appear,
            // hence the wait.
            PressInPlay(Buttons.A);
            PlayUntil(() => Dialogs.ObstructiveDialogVisible, 2);
            // The first line is recognised by the text of the UI_Save_Title key.
            Assert.True(ShowsText(Dialogs, Text("UI_Save_Title")));
            // Half a second of play passes before the dismissing press.
            Play(0.5f);
            PressInPlay(Buttons.A);
            PlayUntil(() => !Dialogs.ObstructiveDialogVisible, 2);
            Assert.False(Dialogs.ObstructiveDialogVisible);
        }

        [Fact]
        public void TalkingToTheMechanicPlaysHisLineThenOffersThePlayersAnswers()
        {
            Start();
            TalkAndDismissTheFirstLine();
            // The multi-choice is opened only after the story manager has gone back to Standby
            // once the first line ends.
            PlayUntil(() => gameStateManager.StoryManager.CurrentState == StoryStates.Standby, 5);
            Play(1);

            // His line opened the two answers of the player: a multi-choice (and "never mind").
            PressInPlay(Buttons.A);
            Play(0.5f);
            Assert.True(Dialogs.MultiChoiceVisible);
            // DPadDown moves the selection to the second entry, and A confirms it.
            PressInPlay(Buttons.DPadDown);
            PressInPlay(Buttons.A);
            PlayUntil(() => !Dialogs.MultiChoiceVisible, 2);
            Assert.False(Dialogs.MultiChoiceVisible);
            // Choosing the second entry leaves the dialog showing the UI_DialogBox_No text.
            Assert.True(ShowsText(Dialogs, Text("UI_DialogBox_No")));
        }

        [Fact]
        public void TheFirstLineShowsTheCrouchHintAndLeadsToACutSceneThatInteractionSkips()
        {
            Start();
            TalkAndDismissTheFirstLine();

            // The crouch hint is on screen as soon as the first line is dismissed, before the cut
            // scene starts.
            Assert.NotNull(Shown<HintForm>());
            PlayUntil(() => gameStateManager.StoryManager.CutSceneForm.Enabled, 2);
            Assert.Equal(StoryStates.CutScene, gameStateManager.StoryManager.CurrentState);

            // The skip hint takes input after half a second; the cut scene is two seconds long.
            Play(0.8f);
            // This press comes 0.8 s into a two-second cut scene, after the skip hint has begun
            // taking input.
            PressInPlay(Buttons.A);
            PlayUntil(() => gameStateManager.StoryManager.CurrentState != StoryStates.CutScene, 1.5f);
            Assert.Equal(StoryStates.Standby, gameStateManager.StoryManager.CurrentState);
            // Skipping puts both the story back to Standby and the game back in Playing.
            Assert.Equal(GameStates.Playing, gameStateManager.CurrentGameState);
        }

        [Fact]
        public void PrimaryItemActionGivesTheBoxInHandToTheMechanic()
        {
            Start();
            Character mechanic = scene.Characters["Mechanic"];
            // Y opens the inventory; A then takes the selected item into the player's hand.
            PressInPlay(Buttons.Y);
            PlayUntil(() => Shown<InventoryForm>() != null, 2);
            PressInPlay(Buttons.A);
            PlayUntil(() => player.GameplayProperties.ObjectInHand != null, 2);
            Play(0.5f);
            // The cast is checked by the Id assertion: the held object must be the Box item.
            Item box = (Item)player.GameplayProperties.ObjectInHand;
            Assert.Equal("Box", box.ItemProperties.Id);

            // X is the primary item action. Success means the player's hand is empty and the
            // mechanic holds the very same instance.
            PressInPlay(Buttons.X);
            PlayUntil(() => player.GameplayProperties.ObjectInHand == null, 2);
            Assert.Null(player.GameplayProperties.ObjectInHand);
            Assert.Same(box, mechanic.ObjectInHandManager.Object);
        }

        [Fact]
        public void ThePlayersDeathShowsTheDeathFormAndInteractionReloadsTheLatestSave()
        {
            Start();
            // Death is caused by setting Health to zero directly, not by damage.
            player.GameplayProperties.Health = 0;
            // The test waits until the death form is fully faded in (Opacity 1) before pressing,
            // so the press is not lost during the fade.
            PlayUntil(() => Shown<DeathForm>() != null && Shown<DeathForm>().Opacity == 1, 5);
            Assert.NotNull(Shown<DeathForm>());

            PressInPlay(Buttons.A);
            // The reload counts as done only when play has resumed in a scene object other than
            // the captured one.
            PlayUntil(() => gameStateManager.CurrentGameState == GameStates.Playing && gameStateManager.CurrentScene != scene);
            Assert.Equal("Scene0006", gameStateManager.CurrentScene.Id);
            // The reloaded scene has the same id, and its player is alive again.
            Assert.False(gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.IsDead);
        }

        [Fact]
        public void TheMechanicSeesTheStandingPlayerOverLowCoverButNotTheCrouchingOne()
        {
            Start();
            Character mechanic = scene.Characters["Mechanic"];
            // A ten-metre range and a full-circle field of view leave the cover as the only thing
            // that can block the mechanic's sight.
            mechanic.CharacterProperties.GameplayProperties.MaxViewingRange = 10;
            mechanic.CharacterProperties.GameplayProperties.FieldOfView = MathHelper.TwoPi;
            // A wall a metre high between the mechanic and the player, who stands 3.5 m away.
            GameObjectData coverData = new GameObjectData { ItemProperties = new ItemPropertiesData { Id = "Cover" } };
            coverData.DummyMeshProperties.Extents = new Vector3(0.4f, 1, 4);
            // The cover gets a collision type, unlike TestGame.ItemData, which sets NoCollision.
            coverData.PhysicalAttributes.CollisionType = CollisionType.User;
            Item cover = services.GameEntityFactory.CreateItem(coverData);
            cover.WorldTransformation = Matrix.CreateTranslation(-2.8f, 0.5f, 0.7f);
            scene.Items.Add(cover);
            // The cover stands at x = -2.8, between the player at x = -3.5 and the mechanic, on
            // the same z = 0.7.
            player.WorldTransformation = Matrix.CreateTranslation(-3.5f, 0, 0.7f);
            // Half a second of play lets the new item and the moved player settle before the
            // WorldModel is built.
            Play(0.5f);
            WorldModel worldModel = new WorldModel(scene, services);
            Assert.True(worldModel.CharacterCanSee(mechanic, player));

            // Holding the left trigger fully makes the player crouch; it stays held until
            // IsCrouching turns true.
            TestGame.Hold(0, leftTrigger: 1);
            PlayUntil(() => player.IsCrouching, 2);
            Assert.False(worldModel.CharacterCanSee(mechanic, player));
            // Releasing everything matters because the tests share pad one, so a held trigger
            // would carry into the next test.
            TestGame.Hold(0);
        }

        [Fact]
        public void WalkingIntoTheArtworkPickupUnlocksItAndWritesUnlockablesDat()
        {
            Start();
            // Down on the left stick walks the player back toward the artwork locator.
            TestGame.Hold(0, leftStick: new Vector2(0, -1));
            PlayUntil(() => services.UnlockablesManager.GetArtworkById("Artwork0001").IsUnlocked, 5);
            TestGame.Hold(0);
            Assert.True(services.UnlockablesManager.GetArtworkById("Artwork0001").IsUnlocked);
            PlayUntil(() => Shown<ArtworkUnlockedForm>() != null, 2);
            Assert.NotNull(Shown<ArtworkUnlockedForm>());

            SaveDataNode unlockables;
            // The file is read back from the save folder through SaveDataNode, which proves the
            // unlock was persisted.
            using (FileStream file = File.OpenRead(SaveFile("Unlockables.dat")))
                unlockables = SaveDataNode.Load(file);
            // The unlocked flag is stored as the string attribute "True".
            Assert.Equal("True", unlockables.ChildNodes["Artworks"].ChildNodes["Artwork0001"].Attributes["IsUnlocked"]);
        }

        [Fact]
        public void AMiniGameOfTheSceneIsShownOverItUntilBackClosesIt()
        {
            Start();
            // The mini game is created directly and assigned to the scene; the scene then puts it
            // on screen.
            HallJunctionBoxForm junctionBox = new HallJunctionBoxForm(services);
            scene.MiniGameForm = junctionBox;
            PlayUntil(() => services.UIServices.Screen.Forms.Contains(junctionBox), 2);
            Play(0.2f);
            Assert.Contains(junctionBox, services.UIServices.Screen.Forms);
            Assert.True(junctionBox.IsVisible);
            // TotalTime does not change during 0.2 s of play, which shows the scene is paused
            // while the mini game is shown.
            float time = scene.Variables.TotalTime;
            Play(0.2f);
            Assert.Equal(time, scene.Variables.TotalTime);

            // B (back) closes the mini game. The wait also requires the scene's time to advance
            // again, which shows gameplay has resumed.
            PressInPlay(Buttons.B);
            PlayUntil(() => scene.MiniGameForm == null && scene.Variables.TotalTime > time, 3);
            Assert.Null(scene.MiniGameForm);
            Assert.DoesNotContain(junctionBox, services.UIServices.Screen.Forms);
            Assert.True(scene.Variables.TotalTime > time);
        }

        [Fact]
        public void ATrialEndsAtTheLabsExitWithoutTheEndAwardsDeletesTheLatestSaveAndReturnsToTheMenu()
        {
            // Trial mode is switched on before entering the scene, so the exit behaves as it does
            // in a trial.
            Guide.SimulateTrialMode = true;
            ContinueInto("Scene0003");
            Play(0.5f);
            // A latest save exists at this point, so its absence later proves that ending the
            // trial deleted it.
            Assert.True(File.Exists(SaveFile("LatestSave.sav")));

            // The exit to Scene0004 stops a trial at the road block; Back (after 3 s) ends the game.
            WalkEastUntil(gameStateManager.CurrentScene.Characters.PlayerCharacter, () => gameStateManager.CurrentScene.MiniGameForm != null);
            Assert.IsType<TrialRoadBlockForm>(gameStateManager.CurrentScene.MiniGameForm);
            BaseMiniGameForm roadBlock = gameStateManager.CurrentScene.MiniGameForm;
            // These three seconds of play cover the road block's delay before it accepts Back.
            Play(3);
            // B is pressed on every check until the road block is hidden, so no single press can
            // be missed.
            PlayUntil(() => { PressInPlay(Buttons.B); return !roadBlock.IsVisible; }, 3);
            PlayUntil(() => gameStateManager.GameEnded, 3);

            // After the game ends, no game state is active, the save is gone, and the main menu
            // follows without the chapter award.
            Assert.Equal(GameStates.None, gameStateManager.CurrentGameState);
            Assert.False(File.Exists(SaveFile("LatestSave.sav")));
            PlayUntil(() => Shown<MainMenuForm>() != null, 3);
            Assert.NotNull(Shown<MainMenuForm>());
            Assert.False(services.UnlockablesManager.GetAwardById("MithraE1C1_ChapterComplete").IsUnlocked);
        }

        [Fact]
        public void WhenBoughtTheChapterEndsThroughThePortalWithItsAwardsThenTheMenuAndCredits()
        {
            // The game runs as bought here; the finally block puts trial mode back even if an
            // assertion fails.
            Guide.SimulateTrialMode = false;
            try
            {
                // In the portal room, talking to the keeper plays the portal cut scene, after which the
                // room leaves through the portal and ends the chapter.
                ContinueInto("Scene0007");
                Play(1.5f);
                PressInPlay(Buttons.A);
                PlayUntil(() => gameStateManager.GameEnded, 6);

                Assert.Equal(GameStates.None, gameStateManager.CurrentGameState);
                Assert.False(File.Exists(SaveFile("LatestSave.sav")));
                // The award may unlock a little after the game ends, so it is polled for and not
                // asserted at once.
                PlayUntil(() => services.UnlockablesManager.GetAwardById("MithraE1C1_ChapterComplete").IsUnlocked, 2);
                Assert.True(services.UnlockablesManager.GetAwardById("MithraE1C1_ChapterComplete").IsUnlocked);

                // The end form takes Interaction once its continue hint shows (after its title and
                // the chapter 2 title, about eight seconds), then the menu and the credits come.
                PlayUntil(() => Shown<EndOfChapter1Form>() != null, 3);
                Play(8);
                // A is pressed repeatedly until the end form is disabled, because the form ignores
                // input before its continue hint shows.
                PlayUntil(() => { PressInPlay(Buttons.A); return !gameStateManager.GameEndedForm.Enabled; }, 5);
                PlayUntil(() => Shown<MainMenuForm>() != null && Shown<CustomCreditsForm>() != null, 4);
                Assert.NotNull(Shown<MainMenuForm>());
                Assert.NotNull(Shown<CustomCreditsForm>());
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }
    }
}
