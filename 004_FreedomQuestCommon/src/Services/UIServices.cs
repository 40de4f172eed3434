/*
 * Holds the game GUI's screen and a localized content provider, both created once in the
 * constructor; the screen uses the graphics device of the scene manager's render services.
 * ComplyWithConfiguration copies the culture name from the game options into the provider, so it
 * has to be called again after the options change for the UI to switch culture. The class also
 * keeps a flag for the save hint UI.
 */
using FreedomQuest.Common.UI.Localization;
using SyroZo.UI.Forms;

namespace FreedomQuest.Common.Services
{
    /// <summary>
    /// Provides services regarding the game GUI.
    /// </summary>
    public class UIServices
    {
        #region Fields

        private GameServices gameServices;
        private Screen screen;
        private LocalizedContentProvider contentProvider;
        /// <summary>
        /// Defaults to enabled; this class only stores the value and never reads it itself.
        /// </summary>
        private bool saveHintUIEnabled = true;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of UIServices.
        /// </summary>
        public UIServices(GameServices gameServices)
        {
            this.gameServices = gameServices;
            screen = new Screen(gameServices.GraphicsServices.SceneManager.RenderServices.GraphicsDevice, null);
            contentProvider = new LocalizedContentProvider(gameServices);
        } 
        #endregion //Constructors

        #region Methods

        internal void ComplyWithConfiguration()
        {
            var options = gameServices.ConfigurationServices.GameOptions;
            contentProvider.CurrentCultureName = options.CultureName;
        }

        #endregion //Methods

        #region Properties

        /// <summary>
        /// Gets the Screen.
        /// </summary>
        public Screen Screen
        {
            get { return screen; }
        }

        public LocalizedContentProvider ContentProvider
        {
            get { return contentProvider; }
        }

        public bool SaveHintUIEnabled
        {
            get { return saveHintUIEnabled; }
            set { saveHintUIEnabled = value; }
        }

        #endregion //Properties

    }
}
