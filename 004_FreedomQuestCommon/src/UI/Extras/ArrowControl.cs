/*
 * Shows a left and a right arrow picture across a 1280-wide strip, lets the player step
 * CurrentIndex between MinIndex and MaxIndex with the unit-left and unit-right keys, and flashes
 * the arrow for the direction just taken. Each update reads input first, then counts down
 * per-arrow flash timers, then sets each arrow's opacity from whether that direction is still open
 * and whether its timer is running. The timers also throttle input, so the index moves at most one
 * step per direction every quarter second.
 */
using SyroZo.UI;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Control;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Common.UI.Extras
{
    class ArrowControl : CollectionControl
    {
        private const float arrowDefaultOpacity = 0.3f;
        private const float arrowFlashSpeed = 4f;

        private GameServices gameServices;

        /// <summary>
        /// Seconds left in each arrow's flash. They are set to 0.25 on a move, and while they are
        /// above zero that direction ignores further presses.
        /// </summary>
        private float leftTime, rightTime;

        private GraphicalPictureBox left, right;

        private Size size = new Size(1280, 100);

        public ArrowControl(GameServices gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }

        /// <summary>
        /// The index is never clamped here. Moves only happen while it lies strictly inside
        /// MinIndex..MaxIndex, so with MinIndex equal to MaxIndex both arrows stay dark.
        /// </summary>
        public int CurrentIndex { get; set; }
        public int MinIndex { get; set; }
        public int MaxIndex { get; set; }

        public override Size Size
        {
            get { return size; }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            if (!IsVisible)
            {
                return;
            }

            // This rise combines with the flash branch below. For an idle usable arrow the net
            // change is elapsedTime - 4*elapsedTime, a fall of 3*elapsedTime per second down to
            // the 0.3 floor. During a flash the net change is a rise of 5*elapsedTime, about 1.25
            // over the 0.25 s window.
            if (CanGoLeft)
            {
                left.Opacity += elapsedTime;
            }

            if (CanGoRight)
            {
                right.Opacity += elapsedTime;
            }

            CheckForInput();

            leftTime -= elapsedTime;
            rightTime -= elapsedTime;

            // A running timer keeps the flash going even after the move reached the end of the
            // range. An arrow with no room and no timer fades by 4*elapsedTime with no floor.
            if (CanGoLeft || leftTime > 0)
            {
                if (leftTime > 0)
                {
                    left.Opacity += elapsedTime * arrowFlashSpeed;
                }
                else
                {
                    left.Opacity -= elapsedTime * arrowFlashSpeed;

                    if (left.Opacity < arrowDefaultOpacity)
                    {
                        left.Opacity = arrowDefaultOpacity;
                    }
                }
            }
            else
            {
                left.Opacity -= elapsedTime * arrowFlashSpeed;
            }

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

        private void CheckForInput()
        {
            // The else-if lets left win when both keys register, so at most one step happens per
            // update.
            if (CanGoLeft && gameServices.InputServices.IsKeyPressed(GameActionKey.UnitLeft))
            {
                LeftPressed();
            }
            else if (CanGoRight && gameServices.InputServices.IsKeyPressed(GameActionKey.UnitRight))
            {
                RightPressed();
            }
        }

        private void LeftPressed()
        {
            if (CanGoLeft && leftTime <= 0)
            {
                CurrentIndex--;
                leftTime = 0.25f;
                PlaySound();
            }
        }

        private void PlaySound()
        {
            // The cue number cycles through 1..8 for non-negative indexes; for example, index 10
            // gives "UI - Menu 3".
            gameServices.AudioServices.AudioManager.PlayCue("UI - Menu " + (CurrentIndex % 8 + 1));
        }

        private void RightPressed()
        {
            if (CanGoRight && rightTime <= 0)
            {
                CurrentIndex++;
                rightTime = 0.25f;
                PlaySound();
            }
        }

        #region Can Go Controls
        private bool CanGoLeft
        { get { return CurrentIndex > MinIndex; } }

        private bool CanGoRight
        { get { return CurrentIndex < MaxIndex; } }
        #endregion

        #region Initialize
        private void Initialize()
        {
            left = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            left.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/LeftArrow");
            left.Location = new Vector2(100, 0);
            left.Opacity = 0;
            Children.Add(left);

            right = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
            right.Image = gameServices.UIServices.ContentProvider.GetImage("Extras/RightArrow");
            // This mirrors the left arrow's 100-pixel inset from the opposite edge of the 1280
            // width.
            right.Location = new Vector2(1280 - right.Image.Value.Size.Width - 100, 0);
            right.Opacity = 0;
            Children.Add(right);

            // The width stays 1280 while the height follows the left arrow image. Both arrows
            // start at opacity 0 and fade in through OnUpdate.
            size.Height = left.Image.Value.Size.Height;
        }
        #endregion
    }
}
