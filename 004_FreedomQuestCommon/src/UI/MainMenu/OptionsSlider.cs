/*
 * A base options-menu entry shows a background with left and right arrow images; it fades in while
 * IsSelected is true and fades out when it is false. LeftPressed and RightPressed start a short
 * flash timer on the matching arrow when the move is allowed. OnUpdate turns those timers into
 * arrow opacity: an arrow brightens while its timer runs and otherwise settles at a dim default.
 * Subclasses decide which moves are allowed through CanGoLeft and CanGoRight, and they react to
 * presses after calling the base method.
 */
#region Using Statements
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Localization;
using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using SyroZo.UI.Forms;
#endregion

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// The behavior of the individual slider buttons on the options menu.
    /// </summary>
    class OptionsSlider : CollectionControl
    {
        #region Fields

        /// <summary>
        /// Resting opacity of an arrow that can be used but was not just pressed.
        /// </summary>
        const float arrowDefaultOpacity = 0.3f;
        /// <summary>
        /// Opacity change per second for arrow flashes, four times the fade speed of the
        /// background.
        /// </summary>
        const float arrowFlashSpeed = 4f;

        GameServices gameServices;
        
        /// <summary>
        /// Seconds left in each arrow's flash. A press sets the value to 0.25, and every selected
        /// update counts it down, so values at or below zero mean no flash is running.
        /// </summary>
        float leftTime;
        float rightTime;
        bool isSelected;

        GraphicalPictureBox background;
        GraphicalPictureBox left;
        GraphicalPictureBox right;

        #endregion

        #region Initialization

        public OptionsSlider(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
                
        #endregion

        #region Options

        public virtual void LeftPressed()
        {
            if (!CanGoLeft)
            {
                return;
            }

            // Over 0.25 seconds at arrowFlashSpeed 4, the arrow gains up to 1.0 opacity, then dims
            // back toward arrowDefaultOpacity.
            leftTime = 0.25f;
        }

        public virtual void RightPressed()
        {
            if (!CanGoRight)
            {
                return;
            }

            rightTime = 0.25f;
        }

        /// <summary>
        /// Both directions are allowed here; subclasses override these to stop at the ends of their
        /// range.
        /// </summary>
        protected virtual bool CanGoLeft
        {
            get
            {
                return true;
            }
        }
        protected virtual bool CanGoRight
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Properties

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }
        /// <summary>
        /// The control's size is the background image size, so the background must be loaded before
        /// anything reads Size, including the arrow placement in Initialize.
        /// </summary>
        public override Size Size
        {
            get
            {
                return background.Image.Value.Size;
            }
        }

        #endregion

        #region Update

        protected override void OnUpdate(float elapsedTime)
        {
            // Deselecting clears any pending flash and fades everything out at one unit per
            // second; the early return skips base.OnUpdate.
            if (!isSelected)
            {
                leftTime = 0;
                rightTime = 0;
                background.Opacity -= elapsedTime;
                left.Opacity -= elapsedTime;
                right.Opacity -= elapsedTime;
                return;
            }

            // While the background is still fading in, the arrows fade in with it only in
            // directions that are currently allowed.
            if (background.Opacity < 1.0f)
            {
                // Fade-in
                background.Opacity += elapsedTime;
                if (CanGoLeft)
                {
                    left.Opacity += elapsedTime;
                }
                if (CanGoRight)
                {
                    right.Opacity += elapsedTime;
                }
            }

            leftTime -= elapsedTime;
            rightTime -= elapsedTime;

            // If this lets us go left or we're in the blend time
            if (CanGoLeft || leftTime > 0)
            {
                if (leftTime > 0)
                {
                    left.Opacity += elapsedTime * arrowFlashSpeed;
                }
                else
                {
                    left.Opacity -= elapsedTime * arrowFlashSpeed;
                    // This floor keeps a usable arrow from dimming below the default opacity.
                    if (left.Opacity < arrowDefaultOpacity)
                    {
                        left.Opacity = arrowDefaultOpacity;
                    }
                }
            }
            else
            {
                // A direction that is not allowed and has no flash running fades out at flash
                // speed.
                left.Opacity -= elapsedTime * arrowFlashSpeed;
            }

            // If this lets us go right or we're in the blend time
            if (CanGoRight || rightTime > 0)
            {
                if (rightTime > 0)
                {
                    right.Opacity += elapsedTime * arrowFlashSpeed;
                }
                else
                {
                    right.Opacity -= elapsedTime * arrowFlashSpeed;
                    if (right.Opacity < arrowDefaultOpacity)
                    {
                        right.Opacity = arrowDefaultOpacity;
                    }
                }
            }
            else
            {
                right.Opacity -= elapsedTime * arrowFlashSpeed;
            }

            base.OnUpdate(elapsedTime);
        }

        #endregion

        #region Initialization

        void Initialize()
        {
            var scene = gameServices.GraphicsServices.SceneManager;
            var contentProvider = gameServices.UIServices.ContentProvider;

            // Initialize background
            background = new GraphicalPictureBox(scene);
            background.Image = contentProvider.GetImage("Main Menu/OptionsSliderBackground");
            background.ZOrder.RelativeValue = 0;
            background.Opacity = 0;
            Children.Add(background);

            // Arrows
            left = new GraphicalPictureBox(scene);
            left.Image = contentProvider.GetImage("Main Menu/OptionsSliderLeft");
            // The left arrow starts half its own width from the left edge and is centred
            // vertically.
            left.Location = new Vector2(left.Image.Value.Size.Width / 2, (Size.Height - left.Image.Value.Size.Height) / 2);
            left.ZOrder.RelativeValue = 1;
            left.Opacity = 0;
            Children.Add(left);

            right = new GraphicalPictureBox(scene);
            right.Image = contentProvider.GetImage("Main Menu/OptionsSliderRight");
            // The right arrow ends half its own width from the right edge. For a 400-wide
            // background and a 32-wide arrow, x is 400 - 48 = 352, which leaves a 16-unit margin
            // like the left arrow.
            right.Location = new Vector2(Size.Width - right.Image.Value.Size.Width * 1.5f, (Size.Height - right.Image.Value.Size.Height) / 2);
            right.ZOrder.RelativeValue = 1;
            right.Opacity = 0;
            Children.Add(right);
        }
        #endregion
    }
}
