using System.IO;

using FreedomQuest.Common.Configuration;

namespace FreedomQuest.Common.Services
{
    public class ConfigurationServices
    {
        #region Fields

        private GameServices gameServices;

        private Microsoft.Xna.Framework.Storage.StorageDevice previousStoageDevice;

        private GameOptions gameOptions;

        private bool isLoaded;

        #endregion

        #region Construction and Intialization

        public ConfigurationServices(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        #endregion

        #region Properties

        public GameOptions GameOptions
        {
            get { return gameOptions; }
        }

        public bool IsLoaded
        {
            get { return this.isLoaded; }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Reads the options file from the storage container, or starts from defaults when none is
        /// there, then writes the result straight back so the file always exists afterwards. With
        /// no storage device the defaults get a null file name, so they stay in memory and are
        /// never saved.
        /// </summary>
        internal void Load()
        {
            if (this.gameServices.DiskServices.StorageDevice == null)
            {
                gameOptions = new GameOptions(null);
                isLoaded = true;
                return;
            }
            this.gameServices.DiskServices.OpenContainer();
            if (File.Exists(this.gameServices.DiskServices.ConfigurationFilePath))
            {
                gameOptions = GameOptions.Load(gameServices.DiskServices.ConfigurationFilePath);
            }
            else
            {
                gameOptions = new GameOptions(this.gameServices.DiskServices.ConfigurationFilePath);
            }
            // Saving here also opens and closes the container inside GameOptions.Save, so the
            // container is opened again while it is already open.
            this.gameOptions.Save(gameServices.DiskServices);
            this.gameServices.DiskServices.CloseContainer();
            this.isLoaded = true;
        }

        /// <summary>
        /// Reloads when nothing is loaded yet or the storage device reference has changed since the
        /// last frame, then pushes the new options to every service.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (!IsLoaded || gameServices.DiskServices.StorageDevice != previousStoageDevice)
            {
                Load();
                UpdateSystemToComply();
            }

            // Recorded after the check so that the comparison above sees the device from the
            // previous frame.
            previousStoageDevice = gameServices.DiskServices.StorageDevice;
        }

        /// <summary>
        /// Updates the system UI, service, and scene configurations to comply with the configuration.
        /// This should be used when a user of non-transitional configuration is changed.
        /// </summary>
        public void UpdateSystemToComply()
        {
            if (gameOptions == null) return;

            // Each service reads the current GameOptions itself, so gameOptions must already be
            // assigned before these calls.
            gameServices.InputServices.ComplyWithConfiguration();
            gameServices.AudioServices.ComplyWithConfiguration();
            gameServices.GraphicsServices.ComplyWithConfiguration();
            gameServices.UIServices.ComplyWithConfiguration();
        }

        /// <summary>
        /// Updates the graphics, sounds, and UI configurations to comply to the configuration.
        /// Use this when you want the system to be more responsive, for example when you want to see
        /// the updated brightness while using the slider in the options screen even before saving it.
        /// </summary>
        public void UpdateSystemToComplySimple()
        {
            if (gameOptions == null) return;
            
            // Only brightness is applied on the graphics side, so a slider change shows at once
            // without a full graphics reconfiguration.
            gameServices.GraphicsServices.UpdateBrightness();
            gameServices.InputServices.ComplyWithConfiguration();
            gameServices.AudioServices.ComplyWithConfiguration();
            gameServices.UIServices.ComplyWithConfiguration();
        }
        #endregion

        #region Private Methods

        private void Initialize()
        {
            // Gives callers usable defaults with no file name before the first Load, so
            // GameOptions is never null.
            gameOptions = new GameOptions(null);
        }
        #endregion
    }
}
