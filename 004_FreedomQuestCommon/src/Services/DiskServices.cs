#region Using directives
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using SyroZo.Utilities.ContentManagement;
using SyroZo.Utilities;
#endregion

namespace FreedomQuest.Common.Services
{
    /// <summary>
    /// Loads game content and manages the player's save storage: one device chosen through the
    /// guide, and one shared container opened by reference count.
    /// </summary>
    public class DiskServices
    {
        #region Constants

        public const string configurationFileName = "config.txt";
        /// <summary>
        /// The name of the content subdirectory. 
        /// </summary>
        private const string engineContentPathName = "Content/EngineContent";
        /// <summary>
        /// The name of the content subdirectory. 
        /// </summary>
        private const string gameContentPathName = "Content";

        #endregion

        #region Fields

        /// <summary>
        /// A reference to the game services.
        /// </summary>
        private GameServices gameServices;
        /// <summary>
        /// The storage container for the game.
        /// </summary>
        private StorageContainer storageContainer;
        /// <summary>
        /// The number of handles that have opened the store container.
        /// </summary>
        private int storageContainerOpennedHnadles;
        /// <summary>
        /// The content manager for the engine content.
        /// </summary>
        private ContentManager engineContent;
        /// <summary>
        /// The content manager for the game.
        /// </summary>
        private IContentManager gameContent;
        /// <summary>
        /// Store the IContentManager object for loading ui components.
        /// </summary>
        private IContentManager uiContent;
        /// <summary>
        /// The path of the title's location, which holds the content folders.
        /// </summary>
        private string startupPath;
        /// <summary>
        /// Stores whether to get the storage device if it doesn't exist.
        /// </summary>
        private bool getStorageDeviceIfNeeded;
        /// <summary>
        /// The storage device used to save the game.
        /// </summary>
        private StorageDevice storageDevice;
        /// <summary>
        /// Used as the title of the game's storage container.
        /// </summary>
        private string gameTitle;
        /// <summary>
        /// Stores whetehr the device selector is being shown.
        /// </summary>
        private bool isShowingTheGuide;

        #endregion

        #region Constructors

        /// <summary>
        /// The title location is read once here; every content manager resolves its folder relative
        /// to it.
        /// </summary>
        public DiskServices(GameServices gameServices, IServiceProvider serviceProvider)
        {
            this.gameServices = gameServices;
            startupPath = StorageContainer.TitleLocation;
            engineContent = new ContentManager(serviceProvider, Path.Combine(startupPath, engineContentPathName));
            // Game and UI content use separate managers over the same folder, so unloading one
            // leaves the other's assets loaded.
            gameContent = new DiskContentManager(new ContentManager(serviceProvider, Path.Combine(startupPath, gameContentPathName)));
            uiContent = new DiskContentManager(new ContentManager(serviceProvider, Path.Combine(startupPath, gameContentPathName)));
        }

        #endregion

        #region Opening and Closing Container

        /// <summary>
        /// Reference-counted open: only the first call opens the container and later calls reuse
        /// it. Each call must be matched by one CloseContainer.
        /// </summary>
        public void OpenContainer()
        {
            if (storageDevice == null)
                throw new InvalidOperationException("The storage device isn't created yet. Call BeginGettingStorageDevice() to get create it.");
            if (!storageDevice.IsConnected)
                throw new ApplicationException("The storage device is not connected.");
            // With a count of zero the container must be null; a non-null one means the count and
            // the container have got out of step.
            if (storageContainerOpennedHnadles == 0)
            {
                if (storageContainer != null)
                    throw new ApplicationException("Storage container is already open.");
                storageContainer = storageDevice.OpenContainer(GameTitle);
            }
            else if (storageContainer == null)
                throw new ApplicationException("Storage container is null.");

            storageContainerOpennedHnadles++;
        }

        /// <summary>
        /// Only the call that brings the count to zero disposes the container. An extra close while
        /// it is null throws instead of making the count negative.
        /// </summary>
        public void CloseContainer()
        {
            if (storageContainer == null)
                throw new ApplicationException("Storage container is not open.");

            storageContainerOpennedHnadles--;
            if (storageContainerOpennedHnadles == 0)
            {
                storageContainer.Dispose();
                storageContainer = null;
            }
        }

        #endregion

        #region Public Properties

        public ContentManager EngineContent
        {
            get { return engineContent; }
        }

        public IContentManager GameContent
        {
            get { return gameContent; }
        }

        public IContentManager UIContent
        {
            get { return uiContent; }
        }

        public string StartupPath
        {
            get { return startupPath; }
        }

        /// <summary>
        /// Valid only between OpenContainer and CloseContainer on a connected device; otherwise it
        /// throws.
        /// </summary>
        public string SaveDirectoryPath
        {
            get 
            {
                if (storageDevice == null)
                    throw new InvalidOperationException("The storage device isn't created yet. Call BeginGettingStorageDevice() to get create it.");
                if (!storageDevice.IsConnected)
                    throw new ApplicationException("The storage device is not connected.");
                if (storageContainer == null)
                    throw new ApplicationException("Storage container is not open.");
                return storageContainer.Path; 
            }
        }

        public string ConfigurationFilePath
        {
            get 
            {
                string saveDirectoryPath = SaveDirectoryPath;
                return Path.Combine(saveDirectoryPath, configurationFileName); 
            }
        }

        public bool GetStorageDeviceIfNeeded
        {
            get { return getStorageDeviceIfNeeded; }
            set { getStorageDeviceIfNeeded = value; }
        }

        /// <summary>
        /// Reading this may start the asynchronous device selector, so the value returned can still
        /// be null until GetDevice runs.
        /// </summary>
        public StorageDevice StorageDevice
        {
            get 
            {
                // If we must make getStorageDeviceIfNeeded, try to get storage device now.
                if (GetStorageDeviceIfNeeded)
                    BeginGettingStorageDevice(gameServices.CurrentPlayerIndex);
                return storageDevice; 
            }
        }

        /// <summary>
        /// Clearing the device makes the next BeginGettingStorageDevice show the selector again.
        /// </summary>
        internal void ResetStorageDevivce()
        {
            storageDevice = null;
        }

        /// <summary>
        /// The title of the game.
        /// </summary>
        public string GameTitle
        {
            // Fetched lazily from the entry assembly the first time it is read, unless a value was
            // set before that.
            get
            {
                if (gameTitle == null)
                    gameTitle = Misc.GetEntryAssemblyTitle();
                return gameTitle;
            }
            set
            {
                gameTitle = value;
            }
        }

        public bool IsSelectingStorageDevice
        {
            get { return isShowingTheGuide; }
        }

        #endregion

        #region Disk Management

        /// <summary>
        /// The device is dropped if it was disconnected or its player is gone. The selector is
        /// shown at most once at a time, guarded by isShowingTheGuide.
        /// </summary>
        void BeginGettingStorageDevice(PlayerIndex playerIndex)
        {
            // Check whether we already have a valid selected device.
            if (storageDevice != null)
            {
                // Don't use the current storage device if it is not connected or if its associated gamer is no longer signed in.
                if (!storageDevice.IsConnected || gameServices.CurrentPlayer == null || gameServices.CurrentPlayer.IsDisposed)
                    storageDevice = null;
            }
            // Return if there is no need to reselect storage device or the guide UI is being shown.
            if (storageDevice != null || isShowingTheGuide)
                return;
            // If showing the guide throws, the flag is reset so a later call can try again.
            try
            {
                isShowingTheGuide = true;
                Guide.BeginShowStorageDeviceSelector(playerIndex, GetDevice, null);
            }
            catch
            {
                isShowingTheGuide = false;
            }
        }

        /// <summary>
        /// Obtains the chosen StoreageDevice.
        /// </summary>
        void GetDevice(IAsyncResult result)
        {
            // Runs as the selector's callback. The flag is cleared on both success and failure, so
            // one failed selection cannot block the next.
            try
            {
                storageDevice = Guide.EndShowStorageDeviceSelector(result);
                isShowingTheGuide = false;
            }
            catch
            {
                isShowingTheGuide = false;
            }
        }
        #endregion
    }
}
