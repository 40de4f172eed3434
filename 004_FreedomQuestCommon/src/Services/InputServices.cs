/*
 * Turns the configured controller into the game's input queries. ComplyWithConfiguration builds an
 * XBOX360Controller from the saved mappings and the current player index. GetState then selects it
 * as the current controller and polls it, and the key and stick members read that polled state.
 * Until both have run, and whenever the game window is inactive, the queries return false or a
 * zero vector.
 */
using System;
using System.IO.Compression;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Input;
using SyroZo.Utilities.Core;
using SyroZo.UI;
using SyroZo.UI.Localization;
using SyroZo.Utilities;

using Microsoft.Xna.Framework.Graphics;

using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.UI;
using SyroZo.Utilities.Configuration;
using FreedomQuest.Common.Control;


namespace FreedomQuest.Common.Services
{
    public class InputServices
    {
        #region Fields

        private GameServices gameServices;

        private XBOX360Controller xbox360Controller;
        private IInputDevice currentController;
        #endregion


        #region Construction and Intialization

        public InputServices(GameServices gameServices)
        {
            this.gameServices = gameServices;
        }
        #endregion

        #region Internal Methods

        internal void ComplyWithConfiguration()
        {
            GameOptions options =
                gameServices.ConfigurationServices.GameOptions;
            
                // Replaced on each call so new mappings take effect; the current controller
                // switches to it only at the next GetState.
                xbox360Controller = new XBOX360Controller(
                    options.InputOptions.XBox360ControllerMappings, gameServices.CurrentPlayerIndex);
        }
        #endregion

        #region Public Methods
        public void GetState()
        {
            ControllerTypes controllerType = gameServices.ConfigurationServices.GameOptions
                .InputOptions.ControllerToUse;
            // The controller type is read from the options on every poll, and any type other than
            // XBOX360Controller throws ApplicationException.
            if (controllerType == ControllerTypes.XBOX360Controller)
            {
                currentController = xbox360Controller;
            }
            else
                throw new ApplicationException("Unexpected controller type:" +
                    gameServices.ConfigurationServices.GameOptions
                    .InputOptions.ControllerToUse);

            if (currentController != null)
            {
                currentController.GetState();
            }

            
        }
        public bool IsKeyPressed(GameActionKey actionKey)
        {
            // Returns false while the game window is inactive, so input is ignored when the game
            // is not the active window.
            if (!gameServices.XnaGame.IsActive || currentController == null)
                return false;

            return currentController.IsKeyPressed(actionKey);
        }

        public bool IsKeyDown(GameActionKey actionKey)
        {
            if (!gameServices.XnaGame.IsActive || currentController == null)
                return false;

            return currentController.IsKeyDown(actionKey);
        }
        #endregion

        #region Public Properties
        public ControllerTypes ControllerToUse
        {
            get { return gameServices.ConfigurationServices.GameOptions.InputOptions.ControllerToUse; }
        }

        public Vector2 MovementStick
        {
            get {
                if (!gameServices.XnaGame.IsActive || currentController == null)
                    return Vector2.Zero;
                Vector2 res = currentController.MovementStick;
                // Only negative Y is limited: -1.0 becomes -0.4 and -0.2 stays -0.2, while
                // positive Y and all X values pass unchanged.
                if (res.Y < 0)
                {
                    res.Y = MathHelper.Clamp(res.Y, -0.4f, 0);
                }
                return res;
            }
        }
        public Vector2 CameraStick
        {
            get
            {
                if (!gameServices.XnaGame.IsActive || currentController == null)
                    return Vector2.Zero;
                Vector2 res = currentController.CameraStick;
                // Each axis is negated separately according to its invert option: (0.5, -0.3) with
                // only Y inverted gives (0.5, 0.3).
                if (gameServices.ConfigurationServices.GameOptions.InputOptions.InvertCameraXAxis)
                    res.X = -res.X;
                if (gameServices.ConfigurationServices.GameOptions.InputOptions.InvertCameraYAxis)
                    res.Y = -res.Y;
                return res;
            }
        }

        /// <summary>
        /// Reads the same source as CameraStick but ignores the invert options.
        /// </summary>
        public Vector2 CameraStickAbsolute
        {
            get
            {
                if (!gameServices.XnaGame.IsActive || currentController == null)
                    return Vector2.Zero;
                return currentController.CameraStick;
            }
        }
        #endregion
    }
}
