#region Using Statements
using System;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
#endregion

namespace FreedomQuest.Common.CameraDirecting
{
    /// <summary>
    /// Responsible for automatically managing which camera is the target of a <see cref="GameCamera"/>.
    /// </summary>
    public class CameraDirector
    {
        #region Fields

        GameStateManager gameStateManager;
        GameServices gameServices;
        DialogCamera dialogCamera;
        PlayerCamera playerCamera;
        GameCamera gameCamera;
        IBasicCamera customCamera;
        IBasicCamera cutSceneCamera;
        bool isPlayingCutScene;
        Character playerCharacter;

        #endregion

        #region Initialization

        public CameraDirector(GameStateManager gameStateManager, GameServices gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            // Initialize cameras
            gameCamera = new GameCamera(gameServices.GraphicsServices.SceneManager);
            dialogCamera = new DialogCamera(gameStateManager.StoryManager);

            // Register handlers
            gameStateManager.StoryManager.CutSceneStarted += new EventHandler<CutSceneEventArgs>(OnCutSceneStarted);
            gameStateManager.StoryManager.CutSceneEnded += new EventHandler<CutSceneEventArgs>(OnCutSceneEnded);
        }

        #endregion
        
        #region Udpate

        /// <summary>
        /// Updates the appropriate camera fields.
        /// </summary>
        /// <param name="elapsedTime">Game time information.</param>
        public void Update(float elapsedTime)
        {
            // Sanity check. We can't update anything if we're loading a new scene.
            if (gameStateManager.CurrentGameState == GameStates.LoadingNewScene)
            {
                return;
            }

            if (customCamera != null)
            {
                gameCamera.Camera = customCamera;
                // Resetting the dialog camera whenever it is not in use means the next dialog
                // starts from a fresh state instead of resuming an old shot.
                dialogCamera.Reset();
            }
            else if (gameStateManager.StoryManager.CurrentState == StoryStates.DialogMultiChoice ||
                gameStateManager.StoryManager.CurrentState == StoryStates.ObstructiveDialog)
            {
                // Update the dialog camera
                dialogCamera.Update(elapsedTime);

                // Update the game camera
                gameCamera.Camera = dialogCamera;
                // Smoothing is turned off for dialog and cutscene shots so cuts happen instantly;
                // only the player camera is smoothed.
                gameCamera.SmoothEnabled = false;
            }
            else
            {
                // Update any cutscene cameras if we are entering a new scene.
                if (isPlayingCutScene || 
                    (gameStateManager.CurrentGameState == GameStates.EnteringNewScene &&
                     gameStateManager.StoryManager.CurrentState == StoryStates.CutScene))
                {
                    UpdateCutSceneCamera(elapsedTime);
                    // If the scene has no camera for this cutscene, the game camera keeps whatever
                    // camera it had before.
                    if (cutSceneCamera != null)
                    {
                        gameCamera.Camera = cutSceneCamera;
                    }

                    gameCamera.SmoothEnabled = false;
                }
                else
                {
                    // Update the main character camera
                    UpdatePlayerCamera(elapsedTime);

                    // Update the game camera
                    gameCamera.Camera = playerCamera;
                    gameCamera.SmoothEnabled = true;
                }

                dialogCamera.Reset();
            }

            // Update the game camera position and orientation
            gameCamera.Update(elapsedTime);
        }

        /// <summary>
        /// Resets the player camera back to its default state.
        /// </summary>
        public void ResetPlayerCamera()
        {
            // We don't want to reset the camera if there is no player character!
            if (playerCamera == null) return;

            // Change the player camera back to look in the character's look direction.
            Vector3 chaseDirection = Vector3.Transform(Vector3.UnitZ, playerCharacter.PhysicalCharacter.RigidBody.Orientation);
            // Normalized so that rotating UnitZ by an orientation with slight drift still yields a
            // unit chase direction.
            chaseDirection.Normalize();
            playerCamera.ChaseDirection = chaseDirection;

            // Reset the lookDirection of the camera (it will replace the current lookdirection).
            // Then, resetCamera() will calculate the correct position of the camera
            gameCamera.ResetCamera();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The <see cref="PlayerCamera"/> used by this <see cref="CameraDirector"/>.
        /// </summary>
        public PlayerCamera PlayerCamera
        {
            get
            {
                if (playerCamera == null)
                {
                    // Creating the camera on demand with zero elapsed time avoids advancing it;
                    // this still returns null while the scene has no player character.
                    UpdatePlayerCamera(0);
                }

                return playerCamera;
            }
        }

        /// <summary>
        /// The <see cref="GameCamera"/> used by this <see cref="CameraDirector"/>.
        /// </summary>
        public GameCamera GameCamera
        {
            get
            {
                return gameCamera;
            }
        }

        /// <summary>
        /// A custom <see cref="IBasicCamera"/>. Null if not set.
        /// </summary>
        public IBasicCamera CustomCamera
        {
            get
            {
                return customCamera;
            }
            set
            {
                customCamera = value;
            }
        }

        #endregion

        #region Private Helpers

        private void OnCutSceneStarted(object sender, CutSceneEventArgs e)
        {
            cutSceneCamera = gameStateManager.CurrentScene.GetCutSceneCamera(e.CutSceneId);
            isPlayingCutScene = true;
        }

        private void OnCutSceneEnded(object sender, CutSceneEventArgs e)
        {
            cutSceneCamera = null;
            isPlayingCutScene = false;
        }

        /// <summary>
        /// Updates the <see cref="PlayerCamera"/>.
        /// </summary>
        /// <param name="elapsedTime">Game time information.</param>
        private void UpdatePlayerCamera(float elapsedTime)
        {
            // We don't have a player camera yet, so just don't update it (the camera has no position).
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter == null) return;

            // The player camera doesn't exist yet (either we haven't loaded the player camera, or the character has changed).
            if (playerCamera == null || playerCharacter != gameStateManager.CurrentScene.Characters.PlayerCharacter)
            {
                playerCharacter = gameStateManager.CurrentScene.Characters.PlayerCharacter;
                playerCamera = new PlayerCamera(gameServices.PhysicsServices.World, playerCharacter.PlayerCameraTarget, playerCharacter.PhysicalCharacter.RigidBody);
            }
            
            // Update the camera
            playerCamera.Update(elapsedTime);
        }

        private void UpdateCutSceneCamera(float elapsedTime)
        {
            // Only animated cutscene cameras need advancing; static ones are used as they are.
            if (cutSceneCamera is SyroZo.SceneManagement.IAnimated)
            {
                (cutSceneCamera as SyroZo.SceneManagement.IAnimated).Update(elapsedTime);
            }
        }

        #endregion
    }
}
