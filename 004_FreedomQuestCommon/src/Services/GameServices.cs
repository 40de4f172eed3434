using System;
using System.Linq;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Configuration;
using Microsoft.Xna.Framework.GamerServices;

namespace FreedomQuest.Common.Services
{
    /// <summary>
    /// This class bundles all the game services.
    /// Services are created and initialized in a specific order.
    /// The order used to create and initialize the services in this class
    /// is mostly important because some of the services will have unresolvable
    /// references if they are not in the correct order.
    /// </summary>
    public class GameServices
    {
        private GraphicsDeviceManager graphicsDeviceManager;
        private Game game;

        private DiskServices diskServices;

        private ConfigurationServices configurationServices;

        private GraphicsServices graphicsServices;

        private UIServices uiServices;

        private InputServices inputServices;

        private AudioServices audioServices;

        private PhysicsServices physicsServices;

        private GameEntityFactory gameEntityFactory;

        private SaveAndLoadServices saveAndLoadServices;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameServices"/> class.
        /// </summary>
        /// <param name="game">The <see cref="Game"/> instance the services instance is for.</param>
        /// <param name="graphicsDeviceManager">The <see cref="GraphicsDeviceManager"/> instance to use.</param>
        public GameServices(Game game, GraphicsDeviceManager graphicsDeviceManager)
        {
            this.game = game;
            this.graphicsDeviceManager = graphicsDeviceManager;

            Initialize();
        }

        /// <summary>
        /// Updates the services given the elapsed time from last update.
        /// </summary>
        /// <param name="elapsedTime">The elapsed time elapsed from last update.</param>
        public void Update(float elapsedTime)
        {
            // Configuration is updated first so that any settings it changes are in effect before
            // physics, UI, scene and audio run this frame.
            configurationServices.Update(elapsedTime);

            BringWindowToFront(elapsedTime);

            // Physics steps before the UI and scene manager update, so those read positions that
            // already include this frame's simulation.
            physicsServices.Update(elapsedTime);

            uiServices.Screen.Update(elapsedTime);

            graphicsServices.SceneManager.Update(elapsedTime);

            audioServices.Update(elapsedTime);

            // UnlockablesManager is never assigned in Initialize; it only gets a value through its
            // internal setter, so Update throws a NullReferenceException until some caller sets
            // it.
            this.UnlockablesManager.Update(elapsedTime);
        }

        #region "Player and playerindex"

        /// <summary>
        /// Gets currently signed in player.
        /// </summary>
        /// <value>The current player.</value>
        public SignedInGamer CurrentPlayer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the index of the current player.
        /// </summary>
        /// <value>The index of the current player.</value>
        public PlayerIndex CurrentPlayerIndex
        {
            get
            {
                // With no signed-in gamer the index falls back to player one, so input and saves
                // still have a valid index before anyone signs in.
                if (CurrentPlayer == null)
                {
                    return PlayerIndex.One;
                }
                else
                {
                    return CurrentPlayer.PlayerIndex;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets The Xna game class instance.
        /// </summary>
        public Game XnaGame
        {
            get
            {
                return game;
            }
        }

        /// <summary>
        /// Gets the Disk services.
        /// </summary>
        public DiskServices DiskServices
        {
            get
            {
                return diskServices;
            }
        }

        /// <summary>
        /// Gets the configuration services.
        /// </summary>
        public ConfigurationServices ConfigurationServices
        {
            get
            {
                return configurationServices;
            }
        }

        /// <summary>
        /// Gets the graphics services.
        /// </summary>
        public GraphicsServices GraphicsServices
        {
            get
            {
                return graphicsServices;
            }
        }

        /// <summary>
        /// Gets the UI services.
        /// </summary>
        public UIServices UIServices
        {
            get
            {
                return uiServices;
            }
        }

        /// <summary>
        /// Gets the input services.
        /// </summary>
        public InputServices InputServices
        {
            get
            {
                return inputServices;
            }
        }

        /// <summary>
        /// Gets the audio services.
        /// </summary>
        public AudioServices AudioServices
        {
            get
            {
                return audioServices;
            }
        }

        /// <summary>
        /// Gets the physics services.
        /// </summary>
        public PhysicsServices PhysicsServices
        {
            get
            {
                return physicsServices;
            }
        }

        public GameEntityFactory GameEntityFactory
        {
            get
            {
                return gameEntityFactory;
            }
            // The setter is internal so that code in this assembly can swap the factory after
            // construction, while other assemblies can only read it.
            internal set
            {
                gameEntityFactory = value;
            }
        }

        public SaveAndLoadServices SaveAndLoadServices
        {
            get
            {
                return saveAndLoadServices;
            }
            // SaveAndLoadServices is not created in Initialize; it stays null until code in this
            // assembly sets it.
            internal set
            {
                saveAndLoadServices = value;
            }
        }

        public UnlockablesManager UnlockablesManager
        {
            get;
            internal set;
        }

        public event EventHandler CurrentPlayerSignedOut;

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Disk services come first because the language lookup and the configuration services
            // created next read from disk.
            diskServices = new DiskServices(this, game.Services);

            // Available languages are gathered before ConfigurationServices is built, so the
            // configuration can check a stored language against this list.
            GameOptions.GetCurrentAvailableLanguages(this);

            configurationServices = new ConfigurationServices(this);

            graphicsServices = new GraphicsServices(this, graphicsDeviceManager);

            uiServices = new UIServices(this);

            inputServices = new InputServices(this);

            // Physics is the only service here built without a reference back to this GameServices
            // instance.
            physicsServices = new PhysicsServices();

            audioServices = new AudioServices(this);

            gameEntityFactory = new GameEntityFactory(this);

            // Applying the configuration waits until every service exists, because it may reach
            // into graphics, audio or input through this instance.
            configurationServices.UpdateSystemToComply();

            // This static event is never unsubscribed, so the handler keeps this instance alive
            // for as long as the process runs.
            SignedInGamer.SignedOut += OnGamerSignedOut;
        }

        private void OnGamerSignedOut(object sender, SignedOutEventArgs e)
        {
            // Only a sign-out of the tracked player raises CurrentPlayerSignedOut; sign-outs of
            // other gamers, or any sign-out while no player is tracked, are ignored.
            if (CurrentPlayer != null && e.Gamer == CurrentPlayer && CurrentPlayerSignedOut != null)
            {
                CurrentPlayerSignedOut(this, EventArgs.Empty);
            }
        }

        private void BringWindowToFront(float elapsedTime)
        {
        }
    }
}
