namespace FreedomQuest.Common.SaveLoad
{
    using System;
    using System.IO;
    using System.Linq;
    using SyroZo.Audio;
    using SyroZo.Utilities;

    /// <summary>
    /// Represents a save file, which contains enough data to restore the game to the current point in the gameplay.
    /// </summary>
    public class SaveFile
    {
        #region Constants

        private const string gameTitleName = "GameTitle";
        private const string gameVersionName = "GameVersion";
        private const string timeStampName = "TimeStamp";
        private const string gameplayDurationName = "GameplayDuration";
        private const string currentSceneIdName = "CurrentSceneId";
        private const string gameWorldStateName = "GameWorldState";

        #endregion        

        #region Fields

        /// <summary>
        /// Filled from the running program at creation; a loaded file overwrites these with the
        /// stored values.
        /// </summary>
        private string gameTitle = Misc.GetEntryAssemblyTitle();
        private Version gameVersion = Misc.GetEntryAssemblyVersion();        
        private DateTime timeStamp = DateTime.Now;        

        private float gameplayDuration;
        private string currentSceneId;
        private SaveDataNode gameWorldState;        

        #endregion

        #region Properties

        /// <summary>
        /// Gets a title of the game that created the save file.
        /// </summary>
        public string GameTitle
        {
            get { return this.gameTitle; }
        }

        /// <summary>
        /// Gets a version of the game that created the save file.
        /// </summary>
        public Version GameVersion
        {
            get { return this.gameVersion; }
        }

        /// <summary>
        /// Gets or sets a timestamp of the save file.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return this.timeStamp; }
            set { this.timeStamp = value; }
        }

        /// <summary>
        /// Gets or sets a duration of the gameplay up to this point of save.
        /// </summary>
        public float GameplayDuration
        {
            get { return this.gameplayDuration; }
            set { this.gameplayDuration = value; }
        }

        /// <summary>
        /// Gets or sets an ID of the current level - the level at the gameplay's current point.
        /// </summary>
        public string CurrentSceneId
        {
            get { return this.currentSceneId; }
            set { this.currentSceneId = value; }
        }

        /// <summary>
        /// Gets or sets a data node where the game stores the gameplay data.
        /// </summary>
        public SaveDataNode GameWorldState
        {
            get { return this.gameWorldState; }
            set { this.gameWorldState = value; }
        }

        #endregion        

        #region Saving & Loading To & From File

        /// <summary>
        /// Saves to a specified file.
        /// </summary>
        /// <param name="fileName">A file name to which the save file data should be
        /// dumped to.</param>
        public void SaveToFile(string fileName)
        {
            SaveDataNode saveData = this.GetSaveData();
            using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                saveData.Save(fileStream);
            }
        }

        /// <summary>
        /// Loads from a specified file.
        /// </summary>
        /// <param name="fileName">A file name from which the save file data should be
        /// loaded from.</param>
        public static SaveFile LoadFromFile(string fileName)
        {
            SaveDataNode saveData = null;
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                saveData = SaveDataNode.Load(fileStream);
            }
            return LoadFromSaveData(saveData);
        }

        #endregion

        #region Loading & Saving Save Data

        /// <summary>
        /// Gets the save data from the save file's fields.
        /// </summary>
        private SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = new SaveDataNode("SaveFile");

            saveData.Attributes[gameTitleName] = this.gameTitle;
            saveData.Attributes[gameVersionName] = this.gameVersion.ToString();
            // Stored as ticks so it round-trips exactly, e.g. 1 tick = 100 ns; DateTime.Kind is
            // not kept.
            saveData.Attributes[timeStampName] = this.timeStamp.Ticks.ToString();

            // Uses the current culture, as does float.Parse on load; e.g. 12.5 becomes "12,5"
            // under a comma-decimal culture, which another culture parses differently.
            saveData.Attributes[gameplayDurationName] = this.gameplayDuration.ToString();
            saveData.Attributes[currentSceneIdName] = this.currentSceneId;

            // Renames the caller's node so loading can find it by this fixed name; the node itself
            // is attached, not a copy made here.
            this.gameWorldState.Name = gameWorldStateName;
            // Throws NullReferenceException above if GameWorldState was never set.
            saveData.ChildNodes.Add(this.gameWorldState);

            return saveData;
        }

        /// <summary>
        /// Loads and gets a save file filled with data in the given save data.
        /// </summary>
        /// <param name="saveData">A save data node that contains the save data which
        /// should be loaded.</param>
        private static SaveFile LoadFromSaveData(SaveDataNode saveData)
        {
            SaveFile saveFile = new SaveFile();
            saveFile.gameTitle = saveData.Attributes[gameTitleName];
            // Throws if an attribute is missing or malformed; there are no defaults for old or
            // damaged files.
            saveFile.gameVersion = new Version(saveData.Attributes[gameVersionName]);
            saveFile.timeStamp = new DateTime(long.Parse(saveData.Attributes[timeStampName]));

            saveFile.gameplayDuration = float.Parse(saveData.Attributes[gameplayDurationName]);
            saveFile.currentSceneId = saveData.Attributes[currentSceneIdName];
            // Null if the node is missing; loading still succeeds in that case.
            saveFile.gameWorldState = saveData.ChildNodes[gameWorldStateName];

            return saveFile;
        }

        #endregion
    }
}
