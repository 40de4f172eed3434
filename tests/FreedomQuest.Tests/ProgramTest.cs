using System.Linq;
using System.Reflection;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Episode101;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SyroZo.UI.Forms;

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

        protected string SaveFile(string name)
        {
            return TestGame.SaveFile(services, name);
        }
    }
}
