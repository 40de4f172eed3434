using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.UI.InGame;
using FreedomQuest.Common.UI.MainMenu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace FreedomQuest.Tests
{
    // Play from the program's start on the tests' own level content (Content/ of this folder):
    // Scene0011 holds a floor, the player (Tag) and a box; its entry 1 leads to the scene Hall.
    public class PlayTests : ProgramTest
    {
        // The cue of the scene's music player.
        private static Cue SceneMusic(Scene scene)
        {
            object player = typeof(Scene).GetField("musicPlayer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(scene);
            return (Cue)player.GetType().GetField("sceneMusicCue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
        }

        [Fact]
        public void ContinueEntersTheSavedSceneAutosavesAndStartPausesIt()
        {
            ContinueInto("Scene0011");
            Assert.Equal(GameStates.Playing, gameStateManager.CurrentGameState);
            Scene scene = gameStateManager.CurrentScene;
            Assert.Equal("Scene0011", scene.Id);
            Assert.Equal("Tag", scene.Characters.PlayerCharacter.CharacterProperties.Id);

            // The autosave of the entry holds the scene's state, and the save indicator shows.
            SaveFile autosave = FreedomQuest.Common.SaveLoad.SaveFile.LoadFromFile(SaveFile("LatestSave.sav"));
            Assert.Equal("Scene0011", autosave.CurrentSceneId);
            Assert.Single(autosave.GameWorldState.ChildNodes["ScenesState"].ChildNodes);
            Assert.NotNull(Shown<SaveForm>());

            // Start opens the menu over the scene, which stops once the menu covers it, and
            // pauses the scene's music; Back returns to play.
            Cue music = SceneMusic(scene);
            Assert.True(music.IsPlaying);
            PressInPlay(Buttons.Start);
            PlayUntil(() => Shown<MainMenuForm>() != null && Shown<MainMenuForm>().Opacity == 1 && music.IsPaused, 3);
            Assert.NotNull(Shown<MainMenuForm>());
            float time = scene.Variables.TotalTime;
            Play(0.3f);
            Assert.Equal(time, scene.Variables.TotalTime);
            Assert.True(music.IsPaused);

            PressInPlay(Buttons.B);
            PlayUntil(() => scene.Variables.TotalTime > time, 3);
            Assert.True(music.IsPlaying);
            PlayUntil(() => Shown<MainMenuForm>() == null, 3);
            Assert.Null(Shown<MainMenuForm>());
        }

        [Fact]
        public void SticksMoveThePlayerAndTurnTheCameraTheLeftTriggerCrouchesAndJumpLifts()
        {
            ContinueInto("Scene0011");
            Character player = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            Play(0.5f);
            Vector3 start = player.WorldTransformation.Translation;

            TestGame.Hold(0, leftStick: new Vector2(0, 1));
            Play(1);
            TestGame.Hold(0);
            Vector3 moved = player.WorldTransformation.Translation;
            Assert.True(Vector3.Distance(start, moved) > 0.5f);

            // The camera turns around a standing player.
            Play(0.5f);
            Vector3 view = gameStateManager.CameraDirector.PlayerCamera.ChaseDirection;
            TestGame.Hold(0, rightStick: new Vector2(1, 0));
            Play(0.5f);
            TestGame.Hold(0);
            Vector3 turned = gameStateManager.CameraDirector.PlayerCamera.ChaseDirection;
            Assert.True(Vector3.Dot(view, turned) < 0.9f);

            TestGame.Hold(0, leftTrigger: 1);
            PlayUntil(() => player.IsCrouching, 2);
            Assert.True(player.IsCrouching);
            TestGame.Hold(0);
            PlayUntil(() => !player.IsCrouching, 3);
            Assert.False(player.IsCrouching);

            TestGame.Hold(Buttons.RightShoulder);
            float highest = moved.Y;
            PlayUntil(() => (highest = Math.Max(highest, player.WorldTransformation.Translation.Y)) > moved.Y + 0.1f, 1);
            TestGame.Hold(0);
            Assert.True(highest > moved.Y + 0.1f);
        }

        [Fact]
        public void InteractionPicksUpTheBoxTheInventoryPutsItInHandAndTheRightTriggerThrowsIt()
        {
            ContinueInto("Scene0011");
            Character player = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            GameObject carried = player.GameplayProperties.ObjectsInInventory.Single();
            GameObject box = gameStateManager.CurrentScene.Items["Box"];
            Play(0.5f);

            PressInPlay(Buttons.A);
            PlayUntil(() => player.GameplayProperties.ObjectInHand == box, 2);
            Assert.Same(box, player.GameplayProperties.ObjectInHand);

            // The inventory: Interaction swaps the selected item with the one in hand.
            Play(1);
            PressInPlay(Buttons.Y);
            PlayUntil(() => Shown<InventoryForm>() != null, 2);
            Assert.NotNull(Shown<InventoryForm>());
            PressInPlay(Buttons.A);
            Play(0.5f);
            Assert.Same(carried, player.GameplayProperties.ObjectInHand);
            Assert.Same(box, player.GameplayProperties.ObjectsInInventory.Single());

            Assert.Null(Shown<InventoryForm>());

            // PrimaryItemAction examines the selected item; Back returns to the inventory, then
            // closes it.
            PressInPlay(Buttons.Y);
            Play(0.5f);
            PressInPlay(Buttons.X);
            PlayUntil(() => Shown<ObjectExamineForm>() != null, 2);
            Assert.NotNull(Shown<ObjectExamineForm>());
            PressInPlay(Buttons.B);
            PlayUntil(() => Shown<InventoryForm>() != null, 2);
            Assert.Null(Shown<ObjectExamineForm>());
            Assert.NotNull(Shown<InventoryForm>());
            PressInPlay(Buttons.B);
            PlayUntil(() => Shown<InventoryForm>() == null, 2);
            Assert.Null(Shown<InventoryForm>());

            // The right trigger throws the item in hand into the scene.
            TestGame.Hold(0, rightTrigger: 1);
            Play(0.5f);
            TestGame.Hold(0);
            PlayUntil(() => player.GameplayProperties.ObjectInHand == null, 3);
            Assert.Null(player.GameplayProperties.ObjectInHand);
            Assert.Contains(carried, gameStateManager.CurrentScene.Items);
        }

        [Fact]
        public void WalkingIntoTheEntryEntersTheHallAndContinueRestoresThePickedUpBoxAndPlayTime()
        {
            ContinueInto("Scene0011");
            Item box = gameStateManager.CurrentScene.Items["Box"];
            Play(0.5f);
            PressInPlay(Buttons.A);
            PlayUntil(() => gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand == box, 2);
            Assert.Same(box, gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand);
            Play(0.5f);

            // The player walks into the entry (+X).
            Character player = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            WalkEastUntil(player, () => gameStateManager.CurrentGameState != GameStates.Playing);
            PlayUntil(() => gameStateManager.CurrentGameState == GameStates.Playing);

            // The hall is entered at its entrance 1 (x = -6), and the autosave names it.
            Assert.Equal("Hall", gameStateManager.CurrentScene.Id);
            Assert.Same(player, gameStateManager.CurrentScene.Characters.PlayerCharacter);
            Assert.InRange(player.WorldTransformation.Translation.X, -6f, -1f);
            SaveFile hallSave = FreedomQuest.Common.SaveLoad.SaveFile.LoadFromFile(SaveFile("LatestSave.sav"));
            Assert.Equal("Hall", hallSave.CurrentSceneId);
            Assert.True(hallSave.GameplayDuration > 0.5f);

            // A new start continues in the hall with the box in hand, and Scene0011 without it,
            // its play time going on from the saved one.
            StartProgram();
            Continue();
            Assert.Equal("Hall", gameStateManager.CurrentScene.Id);
            Assert.True(gameStateManager.GetSaveFile().GameplayDuration >= hallSave.GameplayDuration);
            Item inHand = (Item)gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;
            Assert.Equal("Box", inHand.ItemProperties.Id);
            Assert.Equal(new[] { "Floor" }, gameStateManager.GameWorldState.ScenesState["Scene0011"].ItemsState.Select(node => node.Name));
        }
    }
}
