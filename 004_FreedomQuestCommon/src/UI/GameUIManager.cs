/*
 * Owns the game's screen forms. It creates them at fixed z-order layers, adds them to the screen
 * and hands the dialog, cut-scene and hint forms to the story and game-state managers. Update
 * first checks the storage device and the signed-in player. While that check fails it shows a
 * user-selection form and skips all other UI work for the frame. Otherwise it mirrors the scene's
 * mini-game form onto the screen, shows the save hint, decides whether a full-screen or
 * obstructive UI is up, pauses or resumes the scene and sets the fixed time step to match, opens
 * the menu or inventory on key presses, and brings back the main menu after the game ends. Start
 * must be called once content is loaded, because the main menu is created disabled.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.UI.Extras;
using FreedomQuest.Common.UI.InGame;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;

namespace FreedomQuest.Common.UI
{
    /// <summary>
    /// UI Manager.
    /// </summary>
    class GameUIManager
    {
        #region Members
        private GameStateManager gameStateManager;
        private GameServices gameServices;
        private bool started;
        /// <summary>
        /// Recomputed on every Update. True when a form covers the whole game view, which disables
        /// the scene and hides the in-game overlays.
        /// </summary>
        private bool isInFullScreenUI;
        /// <summary>
        /// Recomputed on every Update and read through IsInObstructiveUI. Update itself does not
        /// act on it.
        /// </summary>
        private bool isInObstructiveUI;
        #region UI Forms
        private MainMenuForm mainMenuForm;
        private LoadingForm loadingForm;
        private InventoryForm inventoryForm;
        private ObjectInteractionForm objectInteractionForm;
        private DialogForm dialogForm;
        private CutSceneForm cutSceneForm;
        private CharactersForm charactersForm;
        private HintForm hintForm;
        private DeathForm deathForm;
        private SaveForm saveForm;
        private ArtworkUnlockedForm artworkUnlockedForm;
        private AwardUnlockedForm awardUnlockedForm;
        /// <summary>
        /// Non-null only while a player or storage device has to be chosen again. While it exists,
        /// CheckUserAndStorageDevice waits on it.
        /// </summary>
        private UserSelectionForm userSelectionForm;
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="gameStateManager">Game state manager.</param>
        /// <param name="gameServices">Game services.</param>
        public GameUIManager(GameStateManager gameStateManager, GameServices gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;
            Initialize();

        } 
        #endregion

        #region Properties
        /// <summary>
        /// Accesses the Credits screen
        /// </summary>
        public CreditsForm CreditsForm
        {
            // Reads and writes go straight to the main menu form, which holds the credits screen.
            get { return mainMenuForm.CreditsForm; }
            set { mainMenuForm.CreditsForm = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Indicates that all content was loaded and scenes were created.
        /// You can start the UI after this call.
        /// </summary>
        public void Start()
        {
            // Repeated calls do nothing, so the main menu is force-enabled only on the first call.
            if (started)
            {
                return;
            }
            started = true;
            mainMenuForm.Enabled = true;
        }

        /// <summary>
        /// Update.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time.</param>
        public void Update(float elapsedTime)
        {
            #region Check for disconnected or unavailable storage device
            // A false result ends the frame here, so none of the form logic below runs while a
            // user or storage device is being selected.
            if (CheckUserAndStorageDevice() == false)
            {
                return;
            }
            #endregion 

            #region Close MiniGameForm if it's closed
            // The scene owns the mini-game form, and this block only mirrors it onto the screen.
            // The form is added once at layer 7. After it reports closed, it is removed and the
            // scene's reference is cleared so that later frames skip this block.
            if (gameStateManager.CurrentGameState == GameStates.Playing && gameStateManager.CurrentScene.MiniGameForm != null)
            {
                if (gameStateManager.CurrentScene.MiniGameForm.IsClosed)
                {
                    gameServices.UIServices.Screen.Forms.Remove(gameStateManager.CurrentScene.MiniGameForm);
                    gameStateManager.CurrentScene.MiniGameForm = null;
                }
                else if(gameServices.UIServices.Screen.Forms.Contains(gameStateManager.CurrentScene.MiniGameForm)==false)
                {
                    gameServices.UIServices.Screen.Forms.Add(gameStateManager.CurrentScene.MiniGameForm);
                    gameStateManager.CurrentScene.MiniGameForm.ZOrder.RelativeValue = 7;
                }
            }
            #endregion

            #region Check if save hint form needs to be shown
            // The save form must be disabled for this to run, so the hint is not re-shown on every
            // frame. The scene's session-time variable must also be below 2.
            if (gameStateManager.CurrentGameState == GameStates.Playing && gameServices.UIServices.SaveHintUIEnabled &&
                gameStateManager.CurrentScene.Variables.LastSessionTime < 2&&saveForm.Enabled==false)
            {
                saveForm.Show();
            }
            #endregion

            #region Check if we're in fullscreen UI
            // The main menu and death form count only when fully opaque, so the game keeps running
            // underneath while they fade in. An enabled inventory or an active mini-game counts at
            // once.
            if ((mainMenuForm.Enabled && mainMenuForm.Opacity == 1) || inventoryForm.Enabled || deathForm.Opacity==1 ||
                (gameStateManager.CurrentGameState == GameStates.Playing && gameStateManager.CurrentScene.MiniGameForm != null))
            {
                isInFullScreenUI = true;
            }
            else
            {
                isInFullScreenUI = false;
            }
            // The game-ended form adds to the full-screen state only after it has fully faded in.
            if (gameStateManager.GameEnded == true && gameStateManager.GameEndedForm != null
                && gameStateManager.GameEndedForm.Opacity == 1)
            {
                isInFullScreenUI = true;
            }
            #endregion

            #region Update UI routines according to the fullscreenness
            if (gameStateManager.CurrentGameState == GameStates.Playing)
            {
                // While covered, the scene is disabled, the character and interaction overlays are
                // hidden, any dialog is closed and the game uses a fixed time step. Uncovering
                // undoes all of that except the dialog, which stays hidden.
                if (isInFullScreenUI == true)
                {
                    gameStateManager.CurrentScene.Enabled = false;
                    charactersForm.IsVisible = false;
                    objectInteractionForm.IsVisible = false;
                    dialogForm.HideDialog();
                    gameServices.XnaGame.IsFixedTimeStep = true;
                }
                else
                {
                    gameStateManager.CurrentScene.Enabled = true;
                    charactersForm.IsVisible = true;
                    objectInteractionForm.IsVisible = true;
                    gameServices.XnaGame.IsFixedTimeStep = false;
                }
            }
            else
            {
                // Outside play, a loading form that is at all visible gets a variable time step.
                // Every other non-playing screen runs on a fixed step.
                if (loadingForm.Opacity > 0)
                {
                    gameServices.XnaGame.IsFixedTimeStep = false;
                }
                else
                {
                    gameServices.XnaGame.IsFixedTimeStep = true;
                }
            }
            #endregion

            #region Check if we're in obstructive UI (meanning that player shouldn't experiance any other type of GUI or input while this UI is shown)
            // A visible obstructive dialog or multi-choice list blocks other input. So does any
            // main menu opacity above zero, including while the menu fades in or out.
            if (dialogForm.ObstructiveDialogVisible == true ||
                dialogForm.MultiChoiceVisible == true)
            {
                isInObstructiveUI = true;
            }
            else
            {
                isInObstructiveUI = false;
            }
            if (mainMenuForm.Opacity > 0)
            {
                isInObstructiveUI = true;
            }
            #endregion

            #region Check if we need to show the main menu
            // Menu and inventory keys are read only while playing, outside full-screen UI and
            // outside cut scenes. Menu wins if both keys are pressed in the same frame.
            if (gameStateManager.CurrentGameState == GameStates.Playing && isInFullScreenUI == false
                && gameStateManager.StoryManager.CurrentState != StoryStates.CutScene)
            {
                if (gameServices.InputServices.IsKeyPressed(Control.GameActionKey.Menu))
                {
                    mainMenuForm.Enabled = true;
                }
                else if (gameServices.InputServices.IsKeyPressed(Control.GameActionKey.Inventory)
                    && gameStateManager.CurrentGameState == GameStates.Playing
                    && gameStateManager.CurrentScene.Characters.PlayerCharacter!=null
                    && gameStateManager.CurrentScene.Characters.PlayerCharacter.CharacterProperties.GameplayProperties.MaxInventorySize != 0
                    && gameStateManager.NavigationManager.PlayerDoingAnObstructiveAction == false)
                {
                    // The inventory also needs a player character with a nonzero inventory size
                    // and no obstructive action in progress.
                    inventoryForm.Enabled = true;
                }
            }
            #endregion

            #region Check if GameEndedForm should be shown and display it.
            if (gameStateManager.GameEnded == true && gameStateManager.GameEndedForm != null)
            {
                GameEndedForm endForm = gameStateManager.GameEndedForm;
                // Layer 600 places the end form above the in-game forms but below the main menu at
                // 1000.
                endForm.ZOrder.RelativeValue = 600;
                // After the end form disables itself, the main menu reopens, going straight to the
                // credits if the end form asks for that. The menu is then enabled, so this branch
                // does not repeat while it stays enabled.
                if (endForm.Enabled == false && mainMenuForm.Enabled==false)
                {
                    mainMenuForm.Enabled = true;
                    if (endForm.ShowCreditsAfterThis)
                    {
                        mainMenuForm.ShowCredits();
                    }
                }
            }
        
            #endregion
        }

        /// <summary>
        /// Indicates that the UI is currently in fullscreen mode.
        /// </summary>
        public bool IsInFullScreenUI
        {
            get
            {
                return isInFullScreenUI;
            }
        }

        /// <summary>
        /// Indicates that the UI is currently in obstructive mode.
        /// which means that player does not have control to anything else.
        /// </summary>
        public bool IsInObstructiveUI
        {
            get
            {
                return isInObstructiveUI;
            }
        }
        #endregion

        #region Private methods
        private void Initialize()
        {
            mainMenuForm = new MainMenuForm(gameStateManager, gameServices);
            // Layers from back to front are: characters 0, object interaction 1, dialog 2, cut
            // scene 3, hint, save and artwork 4, inventory 6, main menu 1000, death 1500, loading
            // 2000, and award and user selection 3000.
            mainMenuForm.ZOrder.RelativeValue = 1000;
            gameServices.UIServices.Screen.Forms.Add(mainMenuForm);
            // Load requests go to the save/load service, and quit requests exit the game.
            mainMenuForm.LoadGame += new EventHandler<LoadGameEventArgs>(OnLoadGame);
            mainMenuForm.QuitGame += new EventHandler(OnQuitGame);

            // Start or a finished user selection enables the menu later.
            mainMenuForm.Enabled = false;

            loadingForm = new LoadingForm(gameStateManager, gameServices);
            loadingForm.ZOrder.RelativeValue = 2000;
            gameServices.UIServices.Screen.Forms.Add(loadingForm);

            deathForm = new DeathForm(gameStateManager, gameServices);
            deathForm.ZOrder.RelativeValue = 1500;
            gameServices.UIServices.Screen.Forms.Add(deathForm);

            charactersForm = new CharactersForm(gameStateManager, gameServices);
            charactersForm.ZOrder.RelativeValue = 0;
            charactersForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(charactersForm);

            objectInteractionForm = new ObjectInteractionForm(gameStateManager, gameServices);
            objectInteractionForm.ZOrder.RelativeValue = 1;
            objectInteractionForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(objectInteractionForm);

            dialogForm = new DialogForm(gameStateManager, gameServices);
            dialogForm.ZOrder.RelativeValue = 2;
            dialogForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(dialogForm);
            // The story manager drives dialogs and cut scenes through these references, so they
            // are set here before any story runs.
            gameStateManager.StoryManager.DialogForm = dialogForm;

            cutSceneForm = new CutSceneForm(gameServices);
            cutSceneForm.ZOrder.RelativeValue = 3;
            cutSceneForm.IsVisible = false;
            gameServices.UIServices.Screen.Forms.Add(cutSceneForm);
            gameStateManager.StoryManager.CutSceneForm = cutSceneForm;

            hintForm = new HintForm(gameServices);
            hintForm.ZOrder.RelativeValue = 4;
            hintForm.IsVisible = true;
            gameStateManager.HintForm = hintForm;
            gameServices.UIServices.Screen.Forms.Add(hintForm);

            saveForm = new SaveForm(gameServices);
            saveForm.ZOrder.RelativeValue = 4;
            saveForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(saveForm);

            artworkUnlockedForm = new ArtworkUnlockedForm(gameServices);
            artworkUnlockedForm.ZOrder.RelativeValue = 4;
            artworkUnlockedForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(artworkUnlockedForm);

            awardUnlockedForm = new AwardUnlockedForm(gameServices);
            awardUnlockedForm.ZOrder.RelativeValue = 3000;
            awardUnlockedForm.IsVisible = true;
            gameServices.UIServices.Screen.Forms.Add(awardUnlockedForm);

            inventoryForm = new InventoryForm(gameStateManager, gameServices);
            inventoryForm.ZOrder.RelativeValue = 6;
            inventoryForm.Enabled = false;
            gameServices.UIServices.Screen.Forms.Add(inventoryForm);
        }

        private bool CheckUserAndStorageDevice()
        {
            // While a selection form exists, its state alone decides the result. The device and
            // player are not checked again until it closes.
            if (userSelectionForm != null)
            {
                return CheckForUserSelection();
            }
            // A missing or disconnected storage device, or a missing or disposed player, forces a
            // new selection.
            if (gameServices.DiskServices.StorageDevice == null || gameServices.DiskServices.StorageDevice.IsConnected == false
                || gameServices.CurrentPlayer == null || gameServices.CurrentPlayer.IsDisposed == true)
            {
                ShowUserSelectionForm();
                return false;
            }
            return true;
        }

        private void ShowUserSelectionForm()
        {
            userSelectionForm = new UserSelectionForm(gameServices);
            userSelectionForm.ZOrder.RelativeValue = 3000;
            userSelectionForm.IsVisible = true;
            userSelectionForm.Enabled = true;
            userSelectionForm.BackgroundEnabled = true;
            gameServices.UIServices.Screen.Forms.Add(userSelectionForm);

            // Everything tied to the lost player is taken down: the menus are reset and disabled,
            // dialogs, cut scenes and hints are closed, the player and storage device are cleared
            // and the running game session ends.
            mainMenuForm.ResetUI();
            mainMenuForm.Enabled = false;
            inventoryForm.Enabled = false;
            dialogForm.HideDialog();
            dialogForm.HideMultiChoiceDialog();
            cutSceneForm.Enabled = false;
            hintForm.HideGenericHint();
            gameServices.CurrentPlayer = null;
            gameServices.DiskServices.ResetStorageDevivce();
            gameStateManager.EndCurrentGameSession();
        }

        private bool CheckForUserSelection()
        {
            // The selection form disables itself when the user is done. Until then, every Update
            // stops here.
            if (userSelectionForm.Enabled == true)
            {
                return false;
            }
            userSelectionForm.IsVisible = false;
            gameServices.UIServices.Screen.Forms.Remove(userSelectionForm);
            userSelectionForm = null;
            // The main menu reopens after a selection, and the next frame's check looks at the new
            // device and player.
            mainMenuForm.Enabled = true;
            return true;
        }

        private void OnLoadGame(object sender, LoadGameEventArgs e)
        {
            // The chosen save file goes straight to the load service, and nothing else changes
            // here.
            gameServices.SaveAndLoadServices.Load(e.SaveFile);
        }

        private void OnQuitGame(object sender, EventArgs e)
        {
            gameServices.XnaGame.Exit();
        }
        #endregion
    }
}
