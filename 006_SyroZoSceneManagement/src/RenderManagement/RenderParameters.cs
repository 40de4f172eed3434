using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderManagement
{
    /// <summary>
    /// Encapsulates overall parameters of rendering (fog-related parameters, ambient light, use of shadows and etc.)
    /// </summary>
    public class RenderParameters
    {
        #region Private fields

        // Fog Parameters
        bool fogEnabled = true;
        Color fogColor = Color.White;
        float fogStart;
        float fogEnd = 100;

        Color abmientLight = new Color(64, 64, 64);

        // Shadow Parameters
        bool shadowEnabled = true;
        int shadowResolution = 512;
        float shadowDepthBias;

        // Other settings
        int maximumNumberOfLights = 5;

        // Background
        bool clearBackBufferEnabled = true;
        Color clearBackBufferColor = Color.Black;

        #endregion

        #region Public Members

        /// <summary>
        /// Gets or sets a value that indicates if fogging should be computed.
        /// </summary>
        public bool FogEnabled
        {
            get { return fogEnabled; }
            set { fogEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the color that should be applied for fogging.
        /// </summary>
        public Color FogColor
        {
            get { return fogColor; }
            set { fogColor = value; }
        }
        /// <summary>
        /// Gets or sets the beginning of fogging.
        /// </summary>
        public float FogStart
        {
            get { return fogStart; }
            set
            {
                // Negative distances are rejected rather than clamped.
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "FogStart must be greater than or equal to zero.");

                fogStart = value;
                // Pushes the end along so start never exceeds end; a start of 150 with an end of
                // 100 sets both to 150.
                if (value > fogEnd)
                    fogEnd = value;
            }
        }
        /// <summary>
        /// Gets or sets the distance of fogging end.
        /// </summary>
        public float FogEnd
        {
            get { return fogEnd; }
            set
            {
                if (value < 0)
                    throw new ArgumentOutOfRangeException("value", "FogEnd must be greater than or equal to zero.");

                fogEnd = value;
                // Pulls the start back so start never exceeds end.
                if (value < fogStart)
                    fogStart = value;
            }
        }
        /// <summary>
        /// Gets or sets the ambient light color.
        /// </summary>
        public Color AmbientLight
        {
            get { return abmientLight; }
            set { abmientLight = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates if shadows should be applied.
        /// </summary>
        public bool ShadowEnabled
        {
            get { return shadowEnabled; }
            set { shadowEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the shadow render target resolution.
        /// </summary>
        public int ShadowResolution
        {
            get { return shadowResolution; }
            set { shadowResolution = value; }
        }
        /// <summary>
        /// Gets or sets a value that specifies the depth bias between the surface and the shadow.
        /// </summary>
        public float ShadowDepthBias
        {
            get { return shadowDepthBias; }
            set { shadowDepthBias = value; }
        }

        /// <summary>
        /// Gets or sets the maximum number of lights per frame that will be treated.
        /// </summary>
        public int MaximumNumberOfLights
        {
            get { return maximumNumberOfLights; }
            set
            {
                // The accepted range is 1 to 16 inclusive; anything else throws and leaves the old
                // value.
                if (value < 1)
                    throw new ArgumentOutOfRangeException("MaximumNumberOfLights", "The number of lights must be at least 1.");

                if (value > 16)
                    throw new ArgumentOutOfRangeException("MaximumNumberOfLights", "The number of lights must be less than or equal to "
                        + 16 + ".");

                maximumNumberOfLights = value;
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates if the back buffer should be cleared before rendering every frame
        /// </summary>
        public bool ClearBackBufferEnabled
        {
            get { return clearBackBufferEnabled; }
            set { clearBackBufferEnabled = value; }
        }
        /// <summary>
        /// Gets or sets the back buffer clear color. By default it is black.
        /// </summary>
        public Color ClearBackBufferColor
        {
            get { return clearBackBufferColor; }
            set { clearBackBufferColor = value; }
        }

        #endregion
    }
}
