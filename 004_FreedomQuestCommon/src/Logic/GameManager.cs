/*
 * Drives one frame of the game's top-level flow: configuration loading, a one-time intro comic,
 * then the UI and the game state. GameServices is created first and shared by the state manager,
 * UI manager and comic; the setters here forward to it or to the UI manager. Until configuration
 * is loaded, only the services update. Once the comic finishes it is released and the UI is
 * started; after that, the game state updates only while no full-screen UI is showing.
 */
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Story;
using FreedomQuest.Common.UI.MainMenu;

namespace FreedomQuest.Common.Logic
{
    public class GameManager
    {
        GameUIManager uiManager;
        IntroComic introComic;

        GameServices gameServices;
        GameStateManager gameStateManager;

        bool introComicPlayed;


        public GameManager(Game game, GraphicsDeviceManager graphicsDeviceManager)
        {
            this.gameServices = new GameServices(game, graphicsDeviceManager);
            this.gameStateManager = new GameStateManager(gameServices);

            this.uiManager = new GameUIManager(this.gameStateManager, this.gameServices);

            this.introComic = new IntroComic(this.gameServices);
        }

        public GameServices GameServices
        {
            get { return gameServices; }
        }

        public GameStateManager GameStateManager
        {
            get { return gameStateManager; }
        }

        public GameEntityFactory GameEntityFactory
        {
            get { return gameServices.GameEntityFactory; }
            set { gameServices.GameEntityFactory = value; }
        }

        public SaveAndLoadServices SaveAndLoadServices
        {
            get { return gameServices.SaveAndLoadServices; }
            set { gameServices.SaveAndLoadServices = value; }
        }

        public UnlockablesManager UnlockableManager
        {
            get { return gameServices.UnlockablesManager; }
            set { gameServices.UnlockablesManager = value; }
        }

        public CreditsForm CreditsForm
        {
            get { return uiManager.CreditsForm; }
            set { uiManager.CreditsForm = value; }
        }

        public void Update(float elapsedTime)
        {

            if (!gameServices.ConfigurationServices.IsLoaded)
            {
                // Need this to load UI manager configurations before Initialization can be called.
                gameServices.Update(elapsedTime);
                return;
            }


            // The comic starts once, on the first frame after configuration has loaded.
            if (!introComicPlayed)
            {
                introComic.Play();
                introComicPlayed = true;
            }

            gameServices.InputServices.GetState();

            // While the comic plays, neither the UI nor the game state is updated.
            if (introComic != null)
            {
                introComic.Update(elapsedTime);
                if (introComic.IsFinished)
                {
                    introComic = null;
                    uiManager.Start();
                }
            }
            else
            {

                uiManager.Update(elapsedTime);

                // The flag is copied before the game state updates, so the game state sees this
                // frame's UI status.
                gameStateManager.IsInObstructiveUI = uiManager.IsInObstructiveUI;

                if (!uiManager.IsInFullScreenUI)
                {
                    gameStateManager.Update(elapsedTime);
                }
            }

            // The services update last each frame, after everything that read input or services.
            gameServices.Update(elapsedTime);
        }
    }
}
