namespace FreedomQuest.Common.UI.InGame
{
    using FreedomQuest.Common.Characters;
    using FreedomQuest.Common.Control;
    using FreedomQuest.Common.Entities;
    using FreedomQuest.Common.Items;
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.UI.Localization;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.GraphicalUI;
    using SyroZo.SceneManagement;
    using SyroZo.UI.Forms;
    using SyroZo.UI.Localization;
    using SyroZo.Utilities.Core;

    /// <summary>
    /// Represents a collection control that presents a game object .
    /// </summary>
    internal class ObjectInteractionControl1 : ObjectInteractionControl
    {
        /// <summary>
        /// The scene manager.
        /// </summary>
        private SceneManager sceneManager;

        /// <summary>
        /// The content provider.
        /// </summary>
        private LocalizedContentProvider contentProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectInteractionControl1"/> class.
        /// </summary>
        /// <param name="sceneManager">The scene manager.</param>
        /// <param name="contentProvider">The content provider.</param>
        public ObjectInteractionControl1(
            SceneManager sceneManager, LocalizedContentProvider contentProvider)
            : base(sceneManager, contentProvider, 1)
        {
            // The base class receives the same scene manager and content provider, plus a value of
            // 1.
            this.sceneManager = sceneManager;
            this.contentProvider = contentProvider;
        }

        /// <summary>
        /// Shows the control with the interactable item.
        /// </summary>
        /// <param name="interactableObject">The interactable item.</param>
        /// <param name="interactableObjectTextMessage">The text message.</param>
        public void Show(GameObject interactableObject, ILocalizedContent<string> interactableObjectTextMessage)
        {
            // Passes false as the third argument to ShowControl for every showing made through
            // this control.
            this.ShowControl(interactableObject, interactableObjectTextMessage, false);
        }
    }
}
