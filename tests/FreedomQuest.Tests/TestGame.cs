using System;
using System.IO;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.Items;
using Tools.GameTypes.GameObjects.Physics;
using Xunit;

// The game tests share the pad, the signed-in gamers and the save folders.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreedomQuest.Tests
{
    // The game on the stand-in and on the program's content as shipped (copied beside the tests),
    // played with pad one.
    internal static class TestGame
    {
        // The game's services with gamer one signed in and a storage device whose save folder
        // starts empty.
        public static GameServices Start()
        {
            Game game = new Game();
            GameServices services = new GameServices(game, new GraphicsDeviceManager(game));
            services.DiskServices.GameTitle = "FreedomQuest.Tests";
            Guide.ShowSignIn(1, false);
            services.CurrentPlayer = Gamer.SignedInGamers[PlayerIndex.One];
            services.DiskServices.GetStorageDeviceIfNeeded = true;
            ClearSaves(services);
            return services;
        }

        // An item's definition as an item file gives it, here without a body.
        public static GameObjectData ItemData(string id, params ItemUsageProperties[] usages)
        {
            GameObjectData data = new GameObjectData { ItemProperties = new ItemPropertiesData { Id = id } };
            data.ItemProperties.InteractionProperties.ItemUsages.AddRange(usages);
            data.PhysicalAttributes.CollisionType = CollisionType.NoCollision;
            return data;
        }

        // A file in the game's save folder: the stand-in's storage container is named by the title.
        public static string SaveFile(GameServices services, string fileName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), services.DiskServices.GameTitle, fileName);
        }

        public static void ClearSaves(GameServices services)
        {
            string folder = SaveFile(services, "");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
        }

        public static void Hold(Buttons buttons, Vector2 leftStick = default, Vector2 rightStick = default, float leftTrigger = 0, float rightTrigger = 0)
        {
            Func<Buttons, ButtonState> state = b => (buttons & b) != 0 ? ButtonState.Pressed : ButtonState.Released;
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(leftStick, rightStick), new GamePadTriggers(leftTrigger, rightTrigger), new GamePadButtons(buttons),
                new GamePadDPad(state(Buttons.DPadUp), state(Buttons.DPadDown), state(Buttons.DPadLeft), state(Buttons.DPadRight))));
        }

        // One press: the game reads a key as pressed on the frame it is let go.
        public static void Press(Buttons button, Action frame)
        {
            Hold(button);
            frame();
            Hold(0);
            frame();
        }

        // Presses where a frame is the input read and the screen updated.
        public static void Press(GameServices services, Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
                Press(button, () => Frame(services, 0.01f));
        }

        public static void Frame(GameServices services, float seconds)
        {
            services.InputServices.GetState();
            services.UIServices.Screen.Update(seconds);
        }
    }
}
