using System;
using Microsoft.Xna.Framework.GamerServices;
using SyroZo.GraphicalUI;
using SyroZo.UI.Forms;
using FreedomQuest.Common.SaveLoad;

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// Event arguments for the load game event.
    /// </summary>
    class LoadGameEventArgs: EventArgs
    {
        #region Members
        /// <summary>
        /// Save file the user picked; it is passed unchanged to the loading service.
        /// </summary>
        private SaveFile saveFile;
	    #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="saveFile">Save file selected to load game.</param>
        public LoadGameEventArgs(SaveFile saveFile)
        {
            this.saveFile = saveFile;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Save file selected to load game.
        /// </summary>
        public SaveFile SaveFile
        {
            get { return saveFile; }
        }
        #endregion
    }
}
