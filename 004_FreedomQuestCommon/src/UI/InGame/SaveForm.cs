using SyroZo.UI.Forms;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Services;
using SyroZo.GraphicalUI;
using Microsoft.Xna.Framework.Graphics;
using FreedomQuest.Common.Scenes;
using SyroZo.UI;

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// Implements the save game form, which appears when the player saves the game.
    /// The graphical version (used when in the interactive real world)
    /// 
    /// This class won't be discussed, since it's very trivial and there are other
    /// samples which handle TextBoxes, Labels and registering tasks to commit action. 
    /// </summary>
    class SaveForm : Form
    {
        /// <summary>
        /// Creates a new instance of the save-data form (graphical version) 
        /// </summary>
        /// <param name="gameServices">Core game services.</param>
        public SaveForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            this.Initialize();
        }
        
        #region Public methods

        /// <summary>
        /// Shows the save hint for a few seconds.
        /// </summary>
        public void Show()
        {
            if (this.saveHintControl is MiniSaveHintControl)
                (this.saveHintControl as MiniSaveHintControl).Show();
            else if (this.saveHintControl is SaveHintControl)
                (this.saveHintControl as SaveHintControl).Show();
            // The notice stays three seconds; Enabled is true only while more than one second
            // remains.
            this.visibleDuration = 3;
        }

        /// <summary>
        /// Returns true if form is visible.
        /// </summary>
        public bool Enabled
        {
            // This is true only in the first two of the three seconds, before the hint hides at
            // zero.
            get { return this.visibleDuration > 1; }
        }
        /// <summary>
        /// Updates the form.
        /// </summary>
        /// <param name="elapsedTime">Elapsed time since last update.</param>
        protected override void OnUpdate(float elapsedTime)
        {
            this.visibleDuration -= elapsedTime;
            // Clamped to zero so the hide check below matches exactly.
            if (this.visibleDuration < 0)
                this.visibleDuration = 0;
            // Hide is called on every update once the time is used up, not only once.
            if (this.visibleDuration == 0)
                this.Hide();

            base.OnUpdate(elapsedTime);
        }

        /// <summary>
        /// Hide the save form.
        /// </summary>
        public void Hide()
        {
            if (this.saveHintControl is MiniSaveHintControl)
                (this.saveHintControl as MiniSaveHintControl).Hide();
            else if (this.saveHintControl is SaveHintControl)
                (this.saveHintControl as SaveHintControl).Hide();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Initializes the save form.
        /// </summary>
        private void Initialize()
        {
            // Positions below are in 1280 by 720 layout units.
            this.OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);

            this.saveHintControl = new MiniSaveHintControl(this.gameServices.GraphicsServices.SceneManager, this.gameServices.UIServices.ContentProvider);
            this.saveHintControl.ZOrder.RelativeValue = 1;
            // The hint sits 128 units from the right edge and 72 from the bottom of the layout.
            this.saveHintControl.Location = new Vector2(1280 - this.saveHintControl.Size.Width - 128, 720 - this.saveHintControl.Size.Height - 72);
            this.saveHintControl.Anchor = AnchorStyles.None;
            this.Controls.Add(this.saveHintControl);
        }
        #endregion

        #region Private fields
        // Graphics and content instances.
        GameServices gameServices;

        // Visible duration.
        float visibleDuration = 0;
        // Save hint
        CollectionControl saveHintControl = null;
         #endregion
    }
}
