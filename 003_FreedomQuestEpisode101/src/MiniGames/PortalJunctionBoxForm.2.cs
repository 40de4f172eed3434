/*
 * Form fixed at 1280×720 whose main control is the junction box mini-game. On every update it lays
 * that control out against the current viewport bounds, and it passes the control's exit reason
 * through.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.MiniGames
{
    class PortalJunctionBoxForm : Form
    {
        #region Fields
        GameServices gameServices;
        PortalJunctionBoxControl control;
        #endregion

        #region Contructor
        public PortalJunctionBoxForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion

        #region Properties

        public ExitReasons? ExitReason
        {
            get
            {
                return control.ExitReason;
            }
        }
        #endregion

        #region Protected Methods

        protected override void OnUpdate(float elapsedTime)
        {
            // Layout runs before the base update, so the control is sized to this frame's
            // viewport.
            SyroZo.UI.Forms.Control.LayoutUpdate(control, gameServices.GraphicsServices.GraphicsDevice.Viewport.Bounds);

            base.OnUpdate(elapsedTime);
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            Size = new Size(1280, 720);
            control = new PortalJunctionBoxControl(gameServices);
            MainControl = control;
        }
        #endregion

        #region Embedded Types

        /// <summary>
        /// The first three values are cast by index from PortalJunctionButton.ButtonType, and the
        /// control sets TimeOut when its timeline reports a timeout exit.
        /// </summary>
        internal enum ExitReasons
        {
            PortalDoor,
            SafeDoor,
            Portal,
            TimeOut
        }  
        #endregion
    }
}
