/*
 * Shows timed hint popups over gameplay. ShowGenericHint hands a title and text to a single
 * generic hint control and starts a countdown. OnUpdate runs the countdown down and hides the hint
 * when it reaches zero.
 */
#region Using Directives


using FreedomQuest.Common.Services;

using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.UI.Localization;
using SyroZo.Utilities.Core;

#endregion

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// Displays hints for the current location.
    /// </summary>
    public class HintForm : Form
    {
        #region Fields

        private GameServices gameServices;

        /// <summary>
        /// Starts at zero, so the first update hides the hint until ShowGenericHint sets a
        /// duration.
        /// </summary>
        private float visibleDuration;

        private GenericHintControl genericHintControl;

        #endregion

        internal HintForm(GameServices gameServices)
        {
            this.gameServices = gameServices;
            
            Initialize();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            visibleDuration -= elapsedTime;
            // Clamped at zero, so HideGenericHint is called again on every update while no hint is
            // running.
            if (visibleDuration < 0)
                visibleDuration = 0;

            if (visibleDuration == 0)
                HideGenericHint();

            base.OnUpdate(elapsedTime);
        }

        public void ShowGenericHint(ILocalizedContent<string> title, ILocalizedContent<string> text, float duration)
        {
            genericHintControl.Show(title, text);
            // A duration of zero or less hides the hint on the next update.
            visibleDuration = duration;
        }

        public void HideGenericHint()
        {
            genericHintControl.Hide();
        }

        private void Initialize()
        {
            // Locations below are in a 1280x720 layout, and the hint control is anchored to the
            // bottom edge.
            OriginalResolution = new Size(1280, 720);

            genericHintControl = new GenericHintControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
            genericHintControl.ZOrder.RelativeValue = 1;
            genericHintControl.Location = new Microsoft.Xna.Framework.Vector2(844, 270);
            genericHintControl.Anchor = AnchorStyles.Bottom;
            Controls.Add(genericHintControl);
        }
    }
}
