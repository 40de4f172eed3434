namespace FreedomQuest.Common.Logic
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Threading;
    using FreedomQuest.Common.CameraDirecting;
    using FreedomQuest.Common.Configuration;
    using FreedomQuest.Common.Entities;
    using FreedomQuest.Common.Navigation;
    using FreedomQuest.Common.SaveLoad;
    using FreedomQuest.Common.Scenes;
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.Story;
    using FreedomQuest.Common.UI;
    using FreedomQuest.Common.UI.InGame;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.GamerServices;
    using SyroZo.UI.Forms;

    /// <summary>
    /// Overviews the whole game data, asset, process, update and so on.
    /// </summary>
    public class GameStateManager
    {
        /// <summary>
        /// Specifies all the game services.
        /// </summary>
        private GameServices gameServices;

        /// <summary>
        /// Describes how a scene will be left.
        /// </summary>
        private SceneExitingData sceneExitingData;

        /// <summary>
        /// The current game state.
        /// </summary>
        private volatile GameStates currentGameState;

        /// <summary>
        /// Specifies how much the player has played, in seconds.
        /// </summary>
        private float gameplayDuration;

        /// <summary>
        /// Plays and manages the entire game story line.
        /// </summary>
        private StoryManager storyManager;

        /// <summary>
        /// Controls the state of the player's camera and response to the player inputs
        /// and move it on the scene according to the registered rules governed by the
        /// player character actions on-screen.
        /// </summary>
        private CameraDirector cameraDirector;

        /// <summary>
        /// The navigation mananger responsible to manage player's input and convert
        /// it to high level data which can be understood by the game logic code.
        /// </summary>
        private NavigationManager navigationManager;

        /// <summary>
        /// The current (active) scene.
        /// </summary>
        private Scene currentScene;

        /// <summary>
        /// Specifies the current game world state.
        /// </summary>
        private GameWorldState gameWorldState;

        /// <summary>
        /// Specifies the hints of the item currently playing in a scene.
        /// </summary>
        private HintForm hintForm;

        /// <summary>
        /// Loads the scenes and their assets.
        /// </summary>
        private Thread loaderThread;

        /// <summary>
        /// The scene that is handed to the loader thread to be loaded next.
        /// </summary>
        private Scene sceneToBeLoaded;

        /// <summary>
        /// Sends an event whenever the current scene need to be changed.
        /// </summary>
        private AutoResetEvent aNewSceneNeedsLoadingEvent = new AutoResetEvent(false);

        /// <summary>
        /// Specifies the minimum time a scene should be loaded.
        /// If a scene loads faster than this, it will be stopped on the progress 
        /// screen for the remaining amount of seconds.
        /// </summary>
        private float minLoadTIme = 2f;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameStateManager"/>.
        /// </summary>
        /// <param name="gameServices">The game services.</param>
        public GameStateManager(GameServices gameServices)
        {
            // Order matters here. The world state is built before the managers, and each manager
            // takes this instance before the loader thread starts.
            this.gameServices = gameServices;
            this.gameWorldState = new GameWorldState(gameServices);
            this.storyManager = new StoryManager(gameServices, this);
            this.cameraDirector = new CameraDirector(this, gameServices);
            this.navigationManager = new NavigationManager(this, gameServices);

            // The loader thread starts now and blocks on the event until LoadGame or LoadNextScene
            // signals it.
            this.InitializeLoaderThread();
        }

        /// <summary>
        /// Gets or sets the value indicating that if the game is in
        /// an obstructive mode. Such as a menu or game log form.
        /// </summary>
        /// <remarks>
        /// This should be assigned by the menu UI and game log UI.
        /// This specifies if the game must stop playing or not. This includes
        /// gameplay progress. Although its game state is <see cref="GameStates.Playing"/>,
        /// gameplay progression does not happend.
        /// </remarks>
        public bool IsInObstructiveUI { get; internal set; }

        /// <summary>
        /// Loads a new game session.
        /// </summary>
        /// <param name="saveFile">
        /// The save game to be loaded.
        /// </param>
        /// <remarks>
        /// This should be called externally by either the main menu scene or
        /// the game that needs to load a game played before.
        /// </remarks>
        public void LoadGame(SaveFile saveFile)
        {
            // Check the game state and make sure that the game is not already in a LoadingNewScene state.
            if (this.currentGameState == GameStates.LoadingNewScene)
            {
                // Starting a second load while one is in progress would overwrite sceneToBeLoaded
                // while the loader thread is still using it.
                throw new InvalidOperationException("The game is already loading.");
            }

            // Notify the GameStateManager to wait and not to call current Sceene.Update as the LoadingNewScene state.
            this.currentGameState = GameStates.LoadingNewScene;

            // Disable the current scene so that it does not update anymore.
            if (this.currentScene != null)
            {
                // The old scene stops updating right away. Update later drops the reference while
                // the state is LoadingNewScene.
                this.currentScene.Enabled = false;
            }

            // Resets the game world state.
            gameWorldState.Reset();
            this.gameplayDuration = saveFile.GameplayDuration;
            // The world state is reset first, so a new game with no world data starts from
            // defaults instead of from the last session.
            gameServices.UnlockablesManager.OnGameLoad(saveFile);

            // Once the previous scene has been exited, then we need to load the world state from the save game.
            // However, if the player is not loading a saved game, the save data will be null and a new game session
            // should start.
            if (saveFile.GameWorldState != null)
            {
                // A null GameWorldState means a new game, so the freshly reset state is kept.
                gameWorldState.LoadFromSaveData(saveFile.GameWorldState);
            }

            // Get the next scene to be loaded.
            this.sceneToBeLoaded = gameServices.GameEntityFactory.CreateScene(saveFile.CurrentSceneId);

            // Creates a default exiting data. this is to make the game not to play exiting animations when its the first scene 
            // in a game session.
            this.sceneExitingData = new SceneExitingData(null);

            // Notify the scene loader that the next scene needs to be loaded.
            this.aNewSceneNeedsLoadingEvent.Set();
        }
        

        /// <summary>
        /// Loads the next scene.
        /// </summary>
        /// <param name="sceneExitingData">
        /// Gives the data about the previous scene and how it should be exited.
        /// The data on this can be processed by the current scene and the next 
        /// scene to create a smooth transition.
        /// </param>
        private void LoadNextScene(SceneExitingData sceneExitingData)        
        {
            // Check the input.
            if (sceneExitingData == null)
            {
                // The exit data gives the next scene id, so it cannot be missing.
                throw new ArgumentNullException("sceneExitingData");
            }

            // Get the next scene to be loaded.
            this.sceneToBeLoaded = gameServices.GameEntityFactory.CreateScene(sceneExitingData.UsedSceneEntryProperties.ExitSceneId);

            // Notify the scene loader that the next scene needs to be loaded.
            this.aNewSceneNeedsLoadingEvent.Set();
        }

        /// <summary>
        /// Returns the current save file contents. should be called before the game is saved.
        /// </summary>
        /// <returns>
        /// A save file containing the current game state.
        /// </returns>
        public SaveFile GetSaveFile()
        {
            // Saving during a load, or with no scene, has no consistent scene id or world state to
            // record.
            if (this.currentGameState == GameStates.LoadingNewScene
                || this.currentScene == null)
            {
                throw new InvalidOperationException("The game is loading or there is no scene to get save data from.");
            }

            // The saved play time comes from gameplayDuration, accumulated in Update and restored in LoadGame.
            var ret = new SaveFile();
            ret.CurrentSceneId = this.currentScene.Id;
            ret.GameplayDuration = this.gameplayDuration;
            ret.GameWorldState = this.gameWorldState.GetSaveData();
            return ret;
        }

        /// <summary>
        /// Updates the overall state of the game as well as the current scene.
        /// </summary>
        /// <param name="elapsedTime">
        /// The amount of time in seconds that has passed since the last call to this method.
        /// </param>
        public void Update(float elapsedTime)
        {
            // This is the state machine driven each frame. The loader thread also writes
            // currentGameState, which is why the field is volatile.
            switch (this.currentGameState)
            {
                // None means no session is running, so nothing is updated.
                case GameStates.None:
                    break;                
                case GameStates.LoadingNewScene:
                    // The loader thread may set this state while a scene is still current, so the
                    // scene is dropped here on the game thread.
                    if (this.currentScene != null)
                    {
                        this.currentScene.Enabled = false;
                        this.currentScene = null;
                    }

                    break;
                // The loader thread switches to EnteringNewScene once the new scene has loaded and
                // the minimum load time has passed.
                case GameStates.EnteringNewScene:
                    // If thre is an exiting data provided for the loaded scene, then update it and play it.
                    if (this.sceneExitingData != null)
                    {
                        // The transition animation advances before the scene swap, so the entry
                        // plays from the first frame.
                        this.sceneExitingData.Update(elapsedTime, this.currentGameState);
                    }

                    // If the current scene is not loaded yet, skip this update since the loading has not been done.
                    if (this.sceneToBeLoaded != null)
                    {
                        // Stop the current scene from updating.
                        if (this.currentScene != null)
                        {
                            this.currentScene.Enabled = false;
                            this.currentScene = null;
                        }

                        // Ownership of the loaded scene passes from the loader to the game here.
                        // Clearing sceneToBeLoaded makes this swap happen only once.
                        this.currentScene = this.sceneToBeLoaded;
                        this.sceneToBeLoaded = null;

                        // Make sure that the navigation manager is interactive.
                        this.navigationManager.InteractionsEnabled = true;

                        if (this.sceneExitingData != null)
                        {
                            // A new session passes exit data with a null scene, so the scene
                            // enters without playing an exit animation from the previous scene.
                            this.currentScene.PrepareForEntering(this.sceneExitingData);
                        }

                        // The autosave runs only after the scene is enabled and current, because
                        // the save reads currentScene.
                        this.currentScene.Enabled = true;
                        // Each scene entry writes an autosave of the latest state.
                        gameServices.SaveAndLoadServices.SaveGameLatestState();
                    }

                    // If at this stage the scene is created and the animation is finished, change it to be fully operational.
                    if (this.sceneExitingData == null || this.sceneExitingData.ShouldStartPlaying)
                    {
                        // Make sure that the scene exiting data is nulled.
                        this.sceneExitingData = null;

                        // Let the game be played from now on.
                        this.currentGameState = GameStates.Playing;
                    }
                    else
                    {
                        // Update and run the scene.
                        this.currentScene.Update(elapsedTime);
                        // While the entry animation plays, everything updates except the exit
                        // check, so the player can't leave mid-transition.
                        this.navigationManager.Update(elapsedTime);
                        this.storyManager.Update(elapsedTime);
                        this.cameraDirector.Update(elapsedTime);
                    }

                    break;
                case GameStates.Playing:
                    // Check if the scene needs to be exited and act if there is a need.
                    SceneExitingData exitingData = new SceneExitingData(this.currentScene.Id);
                    if (this.currentScene.CheckForExiting(exitingData))
                    {
                        // Switching state before handling the exit keeps the Playing branch from
                        // running the exit check again next frame.
                        this.currentGameState = GameStates.ExitingCurrentScene;

                        // If there is no exiting data set, load one.
                        this.sceneExitingData = exitingData;

                        // If the game must be ended ...
                        if (exitingData.GameEnded)
                        {
                            if (exitingData.GameEndedForm == null)
                            {
                                // A default end form starts hidden and disabled, and it is set not
                                // to show credits afterwards.
                                exitingData.GameEndedForm = new GameEndedForm(gameServices);
                                exitingData.GameEndedForm.ShowCreditsAfterThis = false;
                                exitingData.GameEndedForm.Enabled = false;
                                exitingData.GameEndedForm.IsVisible = false;
                            }

                            // Adds the form to the screen.
                            gameServices.UIServices.Screen.Forms.Add(exitingData.GameEndedForm);

                            // Make sure that the last frame of the animation is shown.
                            this.cameraDirector.GameCamera.FadeIn(0f);

                            // Disable the scene.
                            this.currentScene.Enabled = false;
                            // On game end the scene is dropped at once. There is no next scene and
                            // the loader is not signalled.
                            this.currentScene = null;

                            // Save the trophy stuff for the game end.
                            if (!Guide.IsTrialMode)
                            {
                                // End-of-game unlockables are recorded only in the full game, not
                                // in trial mode.
                                gameServices.UnlockablesManager.OnGameEnd();
                            }

                            // The game is no longer playing.
                            this.currentGameState = GameStates.None;

                            // Remove the automsaved state
                            gameServices.SaveAndLoadServices.RemoveLatestSave();
                        }
                        else
                        {
                            // Notify the scene loader that a new entrance has been provided and we need to load that immediately.
                            this.LoadNextScene(this.sceneExitingData);
                        }

                        // Gameplay audio is paused during the exit while UI sound keeps playing.
                        // The paused categories are stopped later when the scene is disposed.
                        this.gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Pause();
                        this.gameServices.AudioServices.AudioCategories[AudioCategories.Music].Pause();
                        this.gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Pause();
                        this.gameServices.AudioServices.AudioCategories[AudioCategories.UI].Resume();
                    }
                    else
                    {
                        // Update and run the scene.
                        this.currentScene.Update(elapsedTime);
                        // The managers update after the scene so they react to this frame's scene
                        // state.
                        this.gameplayDuration += elapsedTime;
                        this.navigationManager.Update(elapsedTime);
                        this.storyManager.Update(elapsedTime);
                        this.cameraDirector.Update(elapsedTime);
                    }

                    break;
                case GameStates.ExitingCurrentScene:
                    // Update and run the scene exit animation.
                    this.sceneExitingData.Update(elapsedTime, this.currentGameState);

                    // If now it's time to stop the old scene and load a new one, then disable the current one
                    // and change the game state to LoadingNewScene state and the scene loader will do the job.
                    if (this.sceneExitingData.ShouldDisposeOfPreviousScene)
                    {
                        // If the scene has not been unloaded yet, do it now. Scenes can be unloaded
                        // during the Update call.
                        if (this.currentScene != null)
                        {
                            // Audio stops before PrepareForExiting so that scene teardown does not
                            // leave sounds playing into the next scene.
                            this.gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Stop();
                            this.gameServices.AudioServices.AudioCategories[AudioCategories.Music].Stop();
                            this.gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Stop();

                            // Notify the current scene that it will exit now so that it does the final work before disposing of.
                            this.currentScene.PrepareForExiting(this.sceneExitingData);
                            
                            // Save the last state of the scene before exiting and put it into the game world state.
                            this.gameWorldState.ScenesState[this.currentScene.Id] = this.currentScene.GetSaveState();

                            // Disposes of the current scene.
                            this.currentScene.Enabled = false;
                            // The null check above means this block runs once, even though
                            // ShouldDisposeOfPreviousScene stays true on later frames.
                            this.currentScene = null;

                            // Change the game state to "LoadingNewScene" so that the current scene is no longer
                            // called its update method (not while switching scenes).
                            this.currentGameState = GameStates.LoadingNewScene;
                        }
                    }
                    else
                    {
                        // We need continue playing the current scene since it is still not unloaded. unloading is
                        // done at the end of the exiting stages.
                        if (this.currentScene != null)
                        {
                            // Only the scene and camera update during the exit. Navigation and
                            // story are frozen so no new interactions start.
                            this.currentScene.Update(elapsedTime);
                            this.cameraDirector.Update(elapsedTime);
                        }
                    }

                    break;
                default:
                    // Every state is handled above, so reaching this means an unknown enum value.
                    throw new ApplicationException("Unexpected game state: " + this.currentGameState);
            }
        }

        /// <summary>
        /// Stops the load of the current game session and makes th game ready to load a new game session.
        /// </summary>
        /// <remarks>
        /// This stops the loader thread, disposes of the current scene as well as the scene to be loaded,
        /// and sets a few variable to their initial values.
        /// </remarks>
        internal void EndCurrentGameSession()
        {
            // Stop the loader thread so that it does not load a scene whule we are loading this session.
            this.StopLoaderThread();

            // All categories stop, including UI, because the whole session is ending.
            this.gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Stop();
            this.gameServices.AudioServices.AudioCategories[AudioCategories.Music].Stop();
            this.gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Stop();
            this.gameServices.AudioServices.AudioCategories[AudioCategories.UI].Stop();

            // Quit all the current playing mini games.
            this.StoryManager.ResetState();
            // The loader is stopped before scene cleanup so it can't hand over a scene while
            // references are being cleared.
            this.CameraDirector.CustomCamera = null;
            
            // Quit the current scene.
            if (this.currentScene != null)
            {
                // The mini game form is removed from the screen, because otherwise it would
                // outlive the scene that owns it.
                if (this.currentScene.MiniGameForm != null)
                {
                    this.currentScene.MiniGameForm.IsVisible = false;
                    this.gameServices.UIServices.Screen.Forms.Remove(this.currentScene.MiniGameForm);
                    this.currentScene.MiniGameForm = null;
                }

                this.currentScene.Enabled = false;
                this.currentScene = null;
            }

            // Get rid of the new scene which may has been assigned.
            if (this.sceneToBeLoaded != null)
            {
                // A scene the loader finished but the game never entered is discarded here.
                this.sceneToBeLoaded.Enabled = false;
                this.sceneToBeLoaded = null;
            }

            // sto the current session.
            this.sceneExitingData = null;
            // None halts all per-frame scene updates until the next LoadGame.
            this.currentGameState = GameStates.None;

            // Restart the loading spooler for the next game to come.
            this.InitializeLoaderThread();
        }

        /// <summary>
        /// Gets the current game state.
        /// </summary>
        /// <value>
        /// The current game state.
        /// </value>
        public GameStates CurrentGameState
        {
            get { return this.currentGameState; }
        }

        /// <summary>
        /// Gets the duration of time the player has played in seconds.
        /// </summary>
        /// <value>
        /// The gameplay duration.
        /// </value>
        public float GameplayDuration
        {
            get { return this.gameplayDuration; }
        }

        /// <summary>
        /// Gets the story manager.
        /// </summary>
        /// <value>
        /// The manager of the game story.
        /// </value>
        public StoryManager StoryManager
        {
            get { return this.storyManager; }
        }

        /// <summary>
        /// Gets the camera director.
        /// </summary>
        /// <value>
        /// The camera director.
        /// </value>
        public CameraDirector CameraDirector
        {
            get { return this.cameraDirector; }
        }

        /// <summary>
        /// Gets the navigatione manager.
        /// </summary>
        /// <value>
        /// The navigatione manager.
        /// </value>
        public NavigationManager NavigationManager
        {
            get { return this.navigationManager; }
        }

        /// <summary>
        /// Gets the current scene.
        /// </summary>
        /// <value>
        /// The current scene.
        /// </value>
        public Scene CurrentScene
        {
            get { return this.currentScene; }
        }

        /// <summary>
        /// Gets the game world state.
        /// </summary>
        /// <value>
        /// Current game world state.
        /// </value>
        public GameWorldState GameWorldState
        {
            get { return this.gameWorldState; }
        }

        /// <summary>
        /// Gets the hint form for the currently playing mini game, scene, camera, etc...
        /// </summary>
        /// <value>
        /// The hint form.
        /// </value>
        public HintForm HintForm
        {
            get { return this.hintForm; }
            internal set { this.hintForm = value; }
        }

        /// <summary>
        /// Gets a value indicating if the game has ended or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if the game ended; otherwise, <c>false</c>.
        /// </value>
        public bool GameEnded
        {
            get { return this.sceneExitingData != null && this.sceneExitingData.GameEnded; }
        }

        /// <summary>
        /// Gets the game ended form.
        /// </summary>
        /// <value>
        /// The game ended form.
        /// </value>
        public GameEndedForm GameEndedForm
        {
            get
            {
                if (sceneExitingData == null)
                {
                    return null;
                }

                return sceneExitingData.GameEndedForm;
            }
        }

        /// <summary>
        /// Initializes the loader thread.
        /// </summary>
        private void InitializeLoaderThread()
        {
            // One long-lived loader thread serves every scene load. It is marked as a background
            // thread so it does not keep the process alive.
            this.loaderThread = new Thread(SceneLoadingThreadEntry);
            this.loaderThread.Name = "Scene Loader Thread";            
            // Highest priority keeps loading short while the progress screen is shown.
            this.loaderThread.Priority = ThreadPriority.Highest;
            this.loaderThread.IsBackground = true;
            this.loaderThread.Start();
        }

        /// <summary>
        /// Stops the invokation of the spooler thread.
        /// </summary>
        private void StopLoaderThread()
        {
            if (this.loaderThread == null)
            {
                return;
            }

            // The thread loops forever and may be blocked in WaitOne, so it is only let go here: it
            // ends the next time it wakes. A new thread is created afterwards to replace it.
            this.loaderThread = null;
        }

        /// <summary>
        /// This method is called whenever a new game session is about to start.
        /// This will take care of the loading of the next scene in the game.
        /// </summary>
        private void SceneLoadingThreadEntry()
        {
            // Set the affinity of the thread so that it does not change its processor core.
            Thread.CurrentThread.SetProcessorAffinity(4);

            // Keep loading all the scenes played by the player at each step of the game play.
            while (true)
            {
                // Wait until a new game session has begun.
                this.aNewSceneNeedsLoadingEvent.WaitOne();                

                // A loader that was let go hands the wake-up on to the thread that replaced it.
                if (Thread.CurrentThread != this.loaderThread)
                {
                    this.aNewSceneNeedsLoadingEvent.Set();
                    return;
                }

                // Take a note of the time when it is loading this time.
                DateTime loadStarted = DateTime.Now;
                
                // During an exit transition the state is left alone, so Update keeps playing the
                // exit animation. Update moves it to LoadingNewScene when the old scene is
                // disposed.
                if (currentGameState != GameStates.ExitingCurrentScene)
                {
                    // Change the game state to a loading state.
                    this.currentGameState = GameStates.LoadingNewScene;
                }

                // Load the next scene.
                if (this.sceneToBeLoaded != null)
                {
                    // Liberate the game logic from external contact handlers so that a collision is not handled
                    // when the current scene is being loaded.
                    this.gameServices.PhysicsServices.CollisionManager.ActionManager.ClearRigidBodyCollisionActions();

                    // Load the scene.
                    this.sceneToBeLoaded.Load(this, gameServices);
                }

                // Make sure the player is not released to the next scene before the minimum load time has passed.
                if (this.sceneToBeLoaded != null)
                {
                    // Calculate the amount of time the scene was loaded. If the time is not enough we need to wait for a 
                    // period of time iso the player does not see a glitch to the next scene.
                    DateTime loadEnded = DateTime.Now;
                    // The load is timed with wall-clock time from before the state change until
                    // after Load returns.
                    TimeSpan loadDuration = loadEnded - loadStarted;
                    float loadDurationInSeconds = (float)loadDuration.TotalSeconds;

                    // Collect all the garbage. No hurry here. we have already loaded the scene.
                    System.GC.Collect();

                    // Calculate the amount of delay for this scene to be loaded.
                    float delayInSeconds = MathHelper.Clamp(minLoadTIme - loadDurationInSeconds, 0, minLoadTIme);

                    // Keep the progress screen for the remaining minimum load time.
                    if (this.sceneToBeLoaded != null)
                    {
                        // The re-check lets the wait be skipped when the session ended and cleared
                        // the scene during loading.
                        Thread.Sleep((int)(delayInSeconds * 1000f));
                    }
                    
                    // Wait until the previous scene has been disposed of.
                    while (sceneToBeLoaded != null && currentGameState != GameStates.LoadingNewScene)
                    {
                        // The loader waits here until Update has disposed of the old scene and set
                        // LoadingNewScene, because only then is the hand-over safe.
                        Thread.Sleep(10);
                    }

                    // If the scene is still there, relinguesh the wait and start the entering process.
                    if (this.sceneToBeLoaded != null)
                    {
                        // This tells Update to swap in the loaded scene on the next frame.
                        this.currentGameState = GameStates.EnteringNewScene;
                    }
                }
             }
        }
    }
}
