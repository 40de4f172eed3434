namespace FreedomQuest.Common.Configuration
{
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework.Graphics;

	#region Config Class

	/// <summary>
	/// Represents configuration settings related to graphics.
	/// </summary>
	public class GraphicsOptions
    {
        #region Fields

        /// <summary>
        /// Defaults apply when nothing else is set: 1280x720 windowed, post effects on, brightness
        /// 1.1.
        /// </summary>
        private Size resolution = new Size(1280, 720);
        private bool isFullScreen;
        private bool postEffectsEnabled = true;        
        private ShadowQuality shadowQuality = ShadowQuality.On2048;
        private float brightness = 1.1f;

        #endregion        

        #region Properties

        /// <summary>
        /// Gets or sets a value indicating the display resolution of the game.
        /// </summary>
        public Size Resolution
        {
            get { return this.resolution; }
            set { this.resolution = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the game should run in full screen.
        /// </summary>
        public bool IsFullScreen
        {
            get { return this.isFullScreen; }
            set { this.isFullScreen = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether post effects are enabled in the game.
        /// </summary>
        public bool PostEffectsEnabled
        {
            get { return this.postEffectsEnabled; }
            set { this.postEffectsEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates the quality of shadows in the game.
        /// </summary>
        public ShadowQuality ShadowQuality
        {
            get { return this.shadowQuality; }
            set { this.shadowQuality = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the brightenss of the game.
        /// </summary>
        public float Brightness
        {
            get { return this.brightness; }
            set
            {
                // Clamped to 0.5 to 1.5 rather than rejected; e.g. 2.0 is stored as 1.5 and 0.1 as
                // 0.5.
                if (value < 0.5f)
                    value = 0.5f;

                // NaN passes both checks unchanged, since comparisons with NaN are false.
                if (value > 1.5f)
                    value = 1.5f;

                this.brightness = value;
            }
        }

        #endregion
    }

    #endregion    
}
