using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Episode101;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using Xunit;

namespace FreedomQuest.Tests
{
    // The program as it joins itself: MyGame on the stand-in, driven frame by frame with pad presses.
    public abstract class ProgramTest
    {
        protected MyGame game;
        protected GameServices services;
        protected GameStateManager gameStateManager;

        // Starts the program on its shipped content, with no gamer signed in and an empty save
        // folder, and runs its first frame.
        protected ProgramTest()
        {
            StartProgram();
            TestGame.ClearSaves(services);
        }

        // A new start of the program, on the save folder as it is.
        protected void StartProgram()
        {
            for (PlayerIndex pad = PlayerIndex.One; pad <= PlayerIndex.Four; pad++)
                Guide.SimulateSignOut(pad);
            TestGame.Hold(0);
            game = new MyGame();
            game.Tick();
            GameManager gameManager = (GameManager)typeof(MyGame).GetField("gameManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
            services = gameManager.GameServices;
            gameStateManager = gameManager.GameStateManager;
        }

        protected void Run(float seconds)
        {
            for (float time = 0; time < seconds; time += 1 / 60f)
                game.Tick();
        }

        protected void Press(Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
                TestGame.Press(button, game.Tick);
        }

        protected T Shown<T>() where T : Form
        {
            return services.UIServices.Screen.Forms.OfType<T>().FirstOrDefault(form => form.IsVisible);
        }

        // Start on pad one signs in and picks the storage device; after the autosave notice, A goes on.
        protected void SignIn()
        {
            Run(1);
            TestGame.Hold(Buttons.Start);
            Run(0.1f);
            TestGame.Hold(0);
            Run(2.5f);
            Press(Buttons.A);
        }

        // From the start to the main menu, faded in far enough to take input.
        private protected MainMenuForm ReachMenu()
        {
            SignIn();
            Run(1);
            return Shown<MainMenuForm>();
        }

        // During play the game runs on real time (no fixed step) and a scene loads in real time
        // (two seconds at least): frames are played at about 60 a second.
        protected void Frame()
        {
            Thread.Sleep(15);
            game.Tick();
        }

        protected void Play(float seconds)
        {
            PlayUntil(() => false, seconds);
        }

        protected void PlayUntil(Func<bool> condition, float seconds = 10)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition() && watch.Elapsed.TotalSeconds < seconds)
                Frame();
        }

        protected void PressInPlay(Buttons button)
        {
            TestGame.Press(button, Frame);
        }

        // The stick's X turns the player towards +X, then its Y walks him on until the condition
        // holds.
        protected void WalkEastUntil(Character player, Func<bool> condition)
        {
            TestGame.Hold(0, leftStick: new Vector2(1, 0));
            PlayUntil(() => Vector3.Transform(new Vector3(0, 0, 1), player.PhysicalCharacter.RigidBody.Orientation).X > 0.95f, 5);
            TestGame.Hold(0, leftStick: new Vector2(0, 1));
            PlayUntil(condition, 6);
            TestGame.Hold(0);
        }

        // Continue on the main menu with a LatestSave.sav naming the scene (an empty world), until
        // the scene plays.
        protected void ContinueInto(string sceneId)
        {
            new SaveFile { CurrentSceneId = sceneId, GameWorldState = gameStateManager.GameWorldState.GetSaveData() }.SaveToFile(SaveFile("LatestSave.sav"));
            Continue();
        }

        protected void Continue()
        {
            ReachMenu();
            Press(Buttons.A);
            Run(0.5f);
            Assert.NotNull(Shown<LoadingForm>());
            PlayUntil(() => gameStateManager.CurrentGameState == GameStates.Playing);
        }

        // Whether a text box of the form, or of its controls, shows the text.
        protected static bool ShowsText(Form form, string text)
        {
            return form.Controls.Any(control => ShowsText(control, text));
        }

        private static bool ShowsText(Control control, string text)
        {
            GraphicalTextBox box = control as GraphicalTextBox;
            CollectionControl collection = control as CollectionControl;
            return box != null && box.Text != null && box.Text.Value == text
                || collection != null && collection.Children.Any(child => ShowsText(child, text));
        }

        protected string SaveFile(string name)
        {
            return TestGame.SaveFile(services, name);
        }
    }
}
