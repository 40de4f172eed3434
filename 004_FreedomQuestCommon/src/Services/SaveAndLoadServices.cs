/*
 * Writes the current game state to one latest-save file and reads it back, placing every disk
 * access between OpenContainer and CloseContainer on the disk services. SaveGameLatestState first
 * stores the current scene's state in the world state and then builds the save file, so the file
 * includes that scene. The latest save is kept in memory and read from disk lazily on first access
 * to LatestSave. Subclasses supply the list of chapter saves.
 */
using System.IO;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.SaveLoad;
using System.Collections.Generic;

namespace FreedomQuest.Common.Services
{
    public abstract class SaveAndLoadServices
    {
        #region Fields

        private const string latestSaveFileName = "LatestSave.sav";
        private GameStateManager gameStateManager;
        private GameServices gameServices;
        private SaveFile latestSave;
        /// <summary>
        /// Set once a disk lookup has run, so a missing file is not searched for again on later
        /// reads.
        /// </summary>
        private bool alreadyCheckedForLatestSave;

        #endregion //Fields

        #region Constructors

        protected SaveAndLoadServices(GameServices gameServices, GameStateManager gameStateManager)
        {
            this.gameServices = gameServices;
            this.gameStateManager = gameStateManager;
        }

        #endregion //Constructors

        #region Properties

        protected GameStateManager GameStateManager
        {
            get { return gameStateManager; }
        }

        protected GameServices GameServices
        {
            get { return gameServices; }
        }

        public abstract IList<ChapterSaveFile> ChapterSaves { get; }

        #endregion //Properties

        #region Methods

        public virtual void SaveGameLatestState()
        {
            gameServices.UnlockablesManager.Save();
            gameStateManager.GameWorldState.ScenesState[gameStateManager.CurrentScene.Id] = gameStateManager.CurrentScene.GetSaveState();
            SaveFile saveFile = gameStateManager.GetSaveFile();
            gameServices.DiskServices.OpenContainer();
            saveFile.SaveToFile(LatestSaveFilePath);
            gameServices.DiskServices.CloseContainer();
            // Keeping the written file lets LatestSave return it without reading the disk again.
            latestSave = saveFile;
        }

        internal void Load(SaveFile saveFile)
        {
            gameServices.DiskServices.OpenContainer();
            gameStateManager.LoadGame(saveFile);
            gameServices.DiskServices.CloseContainer();
        }

        internal void RemoveLatestSave()
        {
            gameServices.DiskServices.OpenContainer();
            File.Delete(LatestSaveFilePath);
            // LatestSave then returns null until SaveGameLatestState runs again, because the file
            // is gone and the cache is empty.
            latestSave = null;
            gameServices.DiskServices.CloseContainer();
        }

        public SaveFile LatestSave
        {
            get
            {
                LoadLatestSave();
                return latestSave;
            }
        }

        private void LoadLatestSave()
        {
            if (latestSave != null)
                return;
            // Without a storage device nothing is marked as checked, so the lookup is tried again
            // on a later access once a device is present.
            if (gameServices.DiskServices.StorageDevice == null)
                return;
            if (alreadyCheckedForLatestSave)
                return;
            alreadyCheckedForLatestSave = true;
            gameServices.DiskServices.OpenContainer();
            if (File.Exists(LatestSaveFilePath))
            {
                latestSave = SaveFile.LoadFromFile(LatestSaveFilePath);
            }
            gameServices.DiskServices.CloseContainer();
        }

        private string LatestSaveFilePath
        {
            get { return Path.Combine(gameServices.DiskServices.SaveDirectoryPath, latestSaveFileName); }
        } 

        #endregion
    }
}
