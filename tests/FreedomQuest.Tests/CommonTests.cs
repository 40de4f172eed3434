using System;
using System.IO;
using System.Linq;
using System.Reflection;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.MainMenu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using SyroZo.Utilities.Configuration;
using Tools.GameTypes.GameObjects.Items;
using Tools.GameTypes.Story.StoryActions;
using Xunit;

namespace FreedomQuest.Tests
{
    public class CommonTests
    {
        // Writes a content file under the program's Content folder, where the game reads it.
        private static void WriteContent(string assetFile, string text)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Content", assetFile);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // The game's services with a signed-in player and a storage device whose save folder starts
        // empty. The content is the least they start with: the symbol font, the small font of the
        // menus and the neutral texts, here the given ids as their own texts.
        private static GameServices StartGame(params string[] textIds)
        {
            WriteContent("UI/Fonts/Symbols/SymbolFont.xml", "<SymbolFontData />");
            WriteContent("UI/Fonts/SmallFont.xml", "<Font />");
            string entries = "";
            foreach (string id in textIds)
                entries += "<Entry Key=\"" + id + "\">" + id + "</Entry>";
            WriteContent("String Tables/neutral.xml", "<StringTable>" + entries + "</StringTable>");
            Game game = new Game();
            GameServices services = new GameServices(game, new GraphicsDeviceManager(game));
            services.DiskServices.GameTitle = "FreedomQuest.Tests";
            Guide.ShowSignIn(1, false);
            services.CurrentPlayer = Gamer.SignedInGamers[PlayerIndex.One];
            services.DiskServices.GetStorageDeviceIfNeeded = true;
            if (services.DiskServices.StorageDevice != null)
                foreach (string file in Directory.GetFiles(SavePath(services, ".")))
                    File.Delete(file);
            return services;
        }

        private static string SavePath(GameServices services, string fileName)
        {
            services.DiskServices.OpenContainer();
            string path = Path.Combine(services.DiskServices.SaveDirectoryPath, fileName);
            services.DiskServices.CloseContainer();
            return path;
        }

        // One press of the pad: the game reads a key as pressed on the frame it is let go.
        private static void Press(GameServices services, GamePadState pressed)
        {
            GamePad.SetState(PlayerIndex.One, pressed);
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
            GamePad.SetState(PlayerIndex.One, new GamePadState());
            services.InputServices.GetState();
            services.UIServices.Screen.Update(0.01f);
        }

        private static GamePadState DPad(ButtonState down, ButtonState right)
        {
            return new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(),
                new GamePadDPad(ButtonState.Released, down, ButtonState.Released, right));
        }

        private class TestUnlockablesManager : UnlockablesManager
        {
            public TestUnlockablesManager(GameServices services) : base(services) { }
            public bool Unlock(string id) { return UnlockAward(id); }
        }

        [Fact]
        public void ASaveFileReadsBackWhatItWrote()
        {
            SaveDataNode world = new SaveDataNode("World");
            world.Attributes["Position"] = SerializationHelper.ConvertToString(new Vector3(1.5f, -2f, 3.25f));
            world.AddChildNode("Scene0001").Attributes["Note"] = "<\"two\"\nlines>";
            SaveFile saveFile = new SaveFile();
            saveFile.CurrentSceneId = "Scene0001";
            saveFile.GameWorldState = world;
            string path = Path.GetTempFileName();

            saveFile.SaveToFile(path);
            SaveFile loaded = SaveFile.LoadFromFile(path);
            File.Delete(path);

            Assert.Equal("Scene0001", loaded.CurrentSceneId);
            Assert.Equal(saveFile.TimeStamp, loaded.TimeStamp);
            Assert.Equal(new Vector3(1.5f, -2f, 3.25f), SerializationHelper.ParseVector3(loaded.GameWorldState.Attributes["Position"]));
            Assert.Equal("<\"two\"\nlines>", loaded.GameWorldState.ChildNodes["Scene0001"].Attributes["Note"]);
        }

        [Fact]
        public void GameOptionsComeBackFromConfigTxt()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + "config.txt");
            GameOptions options = new GameOptions(path);
            options.CultureName = "English";
            options.GraphisOptions.ShadowQuality = ShadowQuality.On512;
            options.AudioOptions.Volumes[AudioCategories.Music] = 0.3f;
            options.InputOptions.InvertCameraYAxis = true;

            options.Save(null);
            GameOptions loaded = GameOptions.Load(path);
            File.Delete(path);

            Assert.Equal("English", loaded.CultureName);
            Assert.Equal(ShadowQuality.On512, loaded.GraphisOptions.ShadowQuality);
            Assert.Equal(0.3f, loaded.AudioOptions.Volumes[AudioCategories.Music], 3);
            Assert.True(loaded.InputOptions.InvertCameraYAxis);
        }

        [Fact]
        public void PadMappingsKeepTheirDefaultsUnlessTheConfigOverridesThem()
        {
            XBXO360ControllerMappings mappings = new XBXO360ControllerMappings();
            Assert.Equal("A", mappings.GetMappingsForAction(GameInputActions.Interaction).PrimaryKeyName);
            mappings.GetMappingsForAction(GameInputActions.Interaction).PrimaryKeyName = "Y";
            ConfigFile configFile = new ConfigFile();
            mappings.Save(configFile);
            string path = Path.GetTempFileName();
            configFile.Save(path);

            XBXO360ControllerMappings loaded = new XBXO360ControllerMappings();
            loaded.Load(new ConfigFile(path));
            File.Delete(path);

            Assert.Equal("Y", loaded.GetMappingsForAction(GameInputActions.Interaction).PrimaryKeyName);
            Assert.Equal("B", loaded.GetMappingsForAction(GameInputActions.Back).PrimaryKeyName);
            Assert.Equal("Back", loaded.GetMappingsForAction(GameInputActions.Back).SecondaryKeyName);
        }

        [Fact]
        public void AnUnlockedAwardIsSavedToUnlockablesDat()
        {
            WriteContent("UI/Extras/Awards/TestAward.png", "");
            GameServices services = StartGame();
            TestUnlockablesManager unlockables = new TestUnlockablesManager(services);
            unlockables.Update(0f);

            Assert.True(unlockables.Unlock("TestAward"));
            Assert.False(unlockables.Unlock("TestAward"));
            TestUnlockablesManager nextSession = new TestUnlockablesManager(services);
            nextSession.Update(0f);

            Assert.True(File.Exists(SavePath(services, "Unlockables.dat")));
            Assert.True(nextSession.GetAwardById("TestAward").IsUnlocked);
        }

        [Fact]
        public void TheStoryStateKeepsTheUsagesLeftOfADialog()
        {
            WriteContent("Story.xml", "<StoryFile><Actions><DialogProperties><Id>Hello</Id><TextId>HelloText</TextId>" +
                "<NumberOfUsageTimes>2</NumberOfUsageTimes></DialogProperties></Actions></StoryFile>");
            Tools.GameTypes.Story.StoryFile story = StartGame().GameEntityFactory.LoadStory();
            StoryState state = new StoryState();
            state.RenewFromStoryFile(story);
            ((DialogProperties)state.StoryActions["Hello"]).NumberOfUsageTimes--;

            StoryState loaded = new StoryState();
            loaded.RenewFromStoryFile(story);
            loaded.LoadFromSavedData(state.GetSaveData());

            Assert.Equal(1, ((DialogProperties)loaded.StoryActions["Hello"]).NumberOfUsageTimes);
            Assert.Equal(2, ((DialogProperties)story.Actions[0]).NumberOfUsageTimes);
        }

        [Fact]
        public void AnItemUsedAloneTakesItsFirstUsageWithoutATarget()
        {
            WriteContent("Items/Definitions/Apple.xml", "<GameObjectData><ItemProperties><Id>Apple</Id><InteractionProperties><ItemUsages>" +
                "<ItemUsageProperties><AnotherItemId>Knife</AnotherItemId><CustomUsageNameId>Cut</CustomUsageNameId></ItemUsageProperties>" +
                "<ItemUsageProperties><CustomUsageNameId>Eat</CustomUsageNameId></ItemUsageProperties>" +
                "<ItemUsageProperties><AnotherItemId /><CustomUsageNameId>Juggle</CustomUsageNameId></ItemUsageProperties>" +
                "</ItemUsages></InteractionProperties></ItemProperties>" +
                "<PhysicalAttributes><CollisionType>NoCollision</CollisionType></PhysicalAttributes></GameObjectData>");
            Item apple = StartGame().GameEntityFactory.CreateItem("Apple");
            MethodInfo getItemSelfUsage = typeof(NavigationManager).GetMethod("GetItemSelfUsage", BindingFlags.NonPublic | BindingFlags.Static);

            ItemUsageProperties usage = (ItemUsageProperties)getItemSelfUsage.Invoke(null, new object[] { apple });

            Assert.Equal("Eat", usage.CustomUsageNameId);
        }

        [Fact]
        public void TheOptionsFormSavesAChangedVolumeWhenClosedWithBack()
        {
            // The texts the form shows: its labels and choices, and the Back guide.
            string[] texts = { "HearingImpairedHints", "Brightness", "Shadows", "PostEffects", "MasterVolume", "MusicVolume",
                "EffectVolume", "SpeechVolume", "Vibration", "InvertCameraXAxis", "InvertCameraYAxis", "On", "Off",
                "ShadowsDisabled", "ShadowsOn512", "ShadowsOn1024", "ShadowsOn2048" };
            GameServices services = StartGame(texts.Select(name => "UI_Options_" + name).Append("Guides_AllControllers_InventoryBack").ToArray());
            services.ConfigurationServices.Update(0f);
            OptionsForm optionsForm = new OptionsForm(services);
            services.UIServices.Screen.Forms.Add(optionsForm);
            optionsForm.Enabled = true;
            services.UIServices.Screen.Update(1f);

            // Without language images the master volume is the fifth setting.
            for (int i = 0; i < 4; i++)
                Press(services, DPad(ButtonState.Pressed, ButtonState.Released));
            Press(services, DPad(ButtonState.Released, ButtonState.Pressed));
            Press(services, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.B), new GamePadDPad()));

            Assert.False(optionsForm.Enabled);
            Assert.Equal(0.6f, GameOptions.Load(SavePath(services, "config.txt")).AudioOptions.MasterVolume, 2);
        }
    }
}
