/*
 * Checks that game data comes back unchanged after a write and a read: save files, config options,
 * pad mappings, unlocked awards, the story state, and which usage an item takes on its own. Most
 * tests write through one path to a temporary file, read it back through the matching loader, and
 * delete the file before asserting. Tests that need a running game get their services from
 * TestGame.Start.
 */
using System;
using System.IO;
using System.Reflection;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Configuration;
using Tools.GameTypes.GameObjects.Items;
using Tools.GameTypes.Story;
using Tools.GameTypes.Story.StoryActions;
using Xunit;

namespace FreedomQuest.Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Gives the test a public Unlock that calls UnlockAward, so an award can be unlocked by id
        /// without playing up to it.
        /// </summary>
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
            // The note mixes quotes, angle brackets and a newline, so the assert below checks that
            // such characters come back exactly as written.
            world.AddChildNode("Scene0001").Attributes["Note"] = "<\"two\"\nlines>";
            SaveFile saveFile = new SaveFile();
            saveFile.CurrentSceneId = "Scene0001";
            saveFile.GameWorldState = world;
            string path = Path.GetTempFileName();

            saveFile.SaveToFile(path);
            SaveFile loaded = SaveFile.LoadFromFile(path);
            // The file is deleted before any assert runs, so a failing assert still leaves no
            // temporary file behind.
            File.Delete(path);

            Assert.Equal("Scene0001", loaded.CurrentSceneId);
            Assert.Equal(saveFile.TimeStamp, loaded.TimeStamp);
            Assert.Equal(new Vector3(1.5f, -2f, 3.25f), SerializationHelper.ParseVector3(loaded.GameWorldState.Attributes["Position"]));
            Assert.Equal("<\"two\"\nlines>", loaded.GameWorldState.ChildNodes["Scene0001"].Attributes["Note"]);
            // The save names the program that wrote it (here the test host), not a library of it.
            Assembly program = Assembly.GetEntryAssembly();
            Assert.Equal(program.GetName().Version, loaded.GameVersion);
            Assert.Equal(program.GetCustomAttribute<AssemblyTitleAttribute>().Title, loaded.GameTitle);
        }

        [Fact]
        public void GameOptionsComeBackFromConfigTxt()
        {
            // The Guid prefix gives each run its own file in the shared temp folder, while the
            // name still ends in config.txt.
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
            // A precision of 3 rounds both values to three decimals, so 0.3 still matches if the
            // volume does not come back as exactly the same float.
            Assert.Equal(0.3f, loaded.AudioOptions.Volumes[AudioCategories.Music], 3);
            Assert.True(loaded.InputOptions.InvertCameraYAxis);
        }

        [Fact]
        public void PadMappingsKeepTheirDefaultsUnlessTheConfigOverridesThem()
        {
            // The first assert pins the default (A) before it is changed, so the later "Y" can
            // only come from the saved config.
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

            // Only Interaction was changed, so Back must still read B and Back here.
            Assert.Equal("Y", loaded.GetMappingsForAction(GameInputActions.Interaction).PrimaryKeyName);
            Assert.Equal("B", loaded.GetMappingsForAction(GameInputActions.Back).PrimaryKeyName);
            Assert.Equal("Back", loaded.GetMappingsForAction(GameInputActions.Back).SecondaryKeyName);
        }

        [Fact]
        public void AnUnlockedAwardIsSavedToUnlockablesDat()
        {
            GameServices services = TestGame.Start();
            TestUnlockablesManager unlockables = new TestUnlockablesManager(services);
            unlockables.Update(0f);

            // The first unlock returns true and a second unlock of the same id returns false.
            Assert.True(unlockables.Unlock("MithraE1C1_SecretRoom"));
            Assert.False(unlockables.Unlock("MithraE1C1_SecretRoom"));
            // A second manager on the same services stands for the next session, so the award has
            // to be read back from Unlockables.dat rather than taken from the first manager.
            TestUnlockablesManager nextSession = new TestUnlockablesManager(services);
            nextSession.Update(0f);

            Assert.True(File.Exists(TestGame.SaveFile(services, "Unlockables.dat")));
            Assert.True(nextSession.GetAwardById("MithraE1C1_SecretRoom").IsUnlocked);
        }

        [Fact]
        public void TheStoryStateKeepsTheUsagesLeftOfADialog()
        {
            StoryFile story = new StoryFile { Actions = { new DialogProperties { Id = "Hello", TextId = "HelloText", NumberOfUsageTimes = 2 } } };
            StoryState state = new StoryState();
            // The dialog starts with 2 uses and the state's copy is lowered to 1.
            state.RenewFromStoryFile(story);
            ((DialogProperties)state.StoryActions["Hello"]).NumberOfUsageTimes--;

            StoryState loaded = new StoryState();
            loaded.RenewFromStoryFile(story);
            loaded.LoadFromSavedData(state.GetSaveData());

            // The loaded state reads 1 from the saved data, while the story file's own action
            // still holds 2, so renewing from the story did not share the action objects with it.
            Assert.Equal(1, ((DialogProperties)loaded.StoryActions["Hello"]).NumberOfUsageTimes);
            Assert.Equal(2, ((DialogProperties)story.Actions[0]).NumberOfUsageTimes);
        }

        [Fact]
        public void AnItemUsedAloneTakesItsFirstUsageWithoutATarget()
        {
            // The apple has three usages: the first needs Knife, the second names no other item,
            // and the third's other item is an empty string.
            Item apple = TestGame.Start().GameEntityFactory.CreateItem(TestGame.ItemData("Apple", new ItemUsageProperties { AnotherItemId = "Knife", CustomUsageNameId = "Cut" },
                new ItemUsageProperties { CustomUsageNameId = "Eat" }, new ItemUsageProperties { AnotherItemId = "", CustomUsageNameId = "Juggle" }));
            // GetItemSelfUsage is private and static, so it is reached by reflection; if it is
            // renamed, GetMethod returns null and the Invoke below throws.
            MethodInfo getItemSelfUsage = typeof(NavigationManager).GetMethod("GetItemSelfUsage", BindingFlags.NonPublic | BindingFlags.Static);

            ItemUsageProperties usage = (ItemUsageProperties)getItemSelfUsage.Invoke(null, new object[] { apple });

            // Eat is picked, so the Knife usage is passed over and Juggle, which comes later, is
            // not reached.
            Assert.Equal("Eat", usage.CustomUsageNameId);
        }
    }
}
