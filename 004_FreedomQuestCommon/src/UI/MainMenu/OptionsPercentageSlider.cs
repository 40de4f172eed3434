/*
 * Shows a slider for a value between 0 and 1 that left and right presses change in steps of 0.1.
 * The bar is drawn as a dim track, a fill image scaled across to the value, and an overlay on top.
 * Setting Value clamps it and restarts a short blend. Each update then scales the fill from the
 * width shown at that moment toward the new value, so quick presses animate smoothly instead of
 * jumping.
 */
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.UI.Forms;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.Localization;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// Form used as a slider for percentage values.
    /// For example, to show the volume percentage.
    /// </summary>
    class OptionsPercentageSlider : OptionsSlider
    {
        #region Members

        private GameServices gameServices;
        private float value;
        private GraphicalPictureBox fillPercentage;
        /// <summary>
        /// Length of the fill animation, in the same units as elapsedTime.
        /// </summary>
        private const float blendDuration = 0.5f;
        /// <summary>
        /// The fill's X scale at the moment Value was last set, which is where the current blend
        /// starts.
        /// </summary>
        private float lastvalue;
        private float elapsedTimeFromLastChange;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gameServices">Game services.</param>
        public OptionsPercentageSlider(GameServices gameServices)
            : base(gameServices)
        {
            this.gameServices = gameServices;
            Initialize();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the selected value.
        /// </summary>
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                // Out-of-range input is clamped, e.g. 1.05 becomes 1 and -0.02 becomes 0.
                if (value > 1)
                {
                    value = 1;
                }
                if (value < 0)
                {
                    value = 0;
                }
                // Reading the displayed scale instead of the old value lets a new change start in
                // the middle of a blend without a jump.
                lastvalue = fillPercentage.Scale.X;
                this.value = value;
                elapsedTimeFromLastChange = 0;
            }
        }

        protected override bool CanGoLeft
        {
            get
            {
                // These tell the base slider whether a step in that direction can still change the
                // value.
                return (value > 0);
            }
        }

        protected override bool CanGoRight
        {
            get
            {
                return (value < 1);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Left Pressed
        /// </summary>
        public override void LeftPressed()
        {
            base.LeftPressed();
            // Going through the Value setter clamps the step and restarts the fill blend.
            Value -= 0.1f;
        }

        /// <summary>
        /// Right Pressed
        /// </summary>
        public override void RightPressed()
        {
            base.RightPressed();
            Value += 0.1f;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);
            UpdatePercentage(elapsedTime);
        }

        private void UpdatePercentage(float elapsedTime)
        {
            // The timer is capped at the blend duration, so the fill settles exactly on the value.
            elapsedTimeFromLastChange += elapsedTime;
            if (elapsedTimeFromLastChange>blendDuration)
            {
                elapsedTimeFromLastChange = blendDuration;
            }
            // Example: the fill shows 0.3 when Value becomes 0.4. After 0.25 elapsed the ratio is
            // 0.5 and the scale is 0.35, and it reaches 0.4 at 0.5.
            fillPercentage.Scale = new Vector2(MathHelper.Lerp(lastvalue, value, elapsedTimeFromLastChange/blendDuration), 1);
        }

        private void Initialize()
        {
            SceneManager sceneManager = gameServices.GraphicsServices.SceneManager;
            LocalizedContentProvider contentProvider = gameServices.UIServices.ContentProvider;

            GraphicalPictureBox emptyPercentage = new GraphicalPictureBox(sceneManager);
            emptyPercentage.Image = contentProvider.GetImage("Main Menu/OptionsVolumeSliderFill");
            emptyPercentage.ZOrder.RelativeValue = 3;
            // Each image is centered in the slider's area using half the difference between the
            // slider size and the image size.
            emptyPercentage.Location = new Vector2((Size.Width-emptyPercentage.Image.Value.Size.Width)/2,(Size.Height - emptyPercentage.Image.Value.Size.Height) / 2);
            emptyPercentage.Opacity = 0.3f;
            Children.Add(emptyPercentage);

            fillPercentage = new GraphicalPictureBox(sceneManager);
            fillPercentage.Image = contentProvider.GetImage("Main Menu/OptionsVolumeSliderFill");
            fillPercentage.ZOrder.RelativeValue = 4;
            fillPercentage.Location = new Vector2((Size.Width - fillPercentage.Image.Value.Size.Width) / 2, (Size.Height - fillPercentage.Image.Value.Size.Height) / 2 + fillPercentage.Image.Value.Size.Height/2);
            // Moving the center to the fill's left edge at mid-height makes X scaling grow the bar
            // from the left. The extra half-height added to its location offsets that shift and
            // keeps the fill aligned with the track.
            fillPercentage.Center = new Vector2(0, fillPercentage.Image.Value.Size.Height / 2);
            // Starts empty, matching the initial value of 0.
            fillPercentage.Scale = new Vector2(0, 1);
            Children.Add(fillPercentage);

            GraphicalPictureBox overlay = new GraphicalPictureBox(sceneManager);
            overlay.Image = contentProvider.GetImage("Main Menu/OptionsVolumeSliderOverlay");
            overlay.ZOrder.RelativeValue = 5;
            overlay.Location = new Vector2((Size.Width - overlay.Image.Value.Size.Width) / 2, (Size.Height - overlay.Image.Value.Size.Height) / 2);
            Children.Add(overlay);

        }
        #endregion
    }
}
