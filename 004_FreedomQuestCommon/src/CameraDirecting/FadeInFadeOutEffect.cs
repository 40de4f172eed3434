using System;
using System.Linq;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Tools.ContentObjects;
using SyroZo.SceneManagement.RenderManagement;

namespace FreedomQuest.Common.CameraDirecting
{
    /// <summary>
    /// Defines an effect that can fade the screen either from the opposite effect color to normal colors or the other way around
    /// in the process.
    /// </summary>
    class FadeInFadeOutEffect : UISceneNode, IAnimated
    {
        #region Construction
        /// <summary>
        /// Creates a new instance of the effect.
        /// </summary>
        /// <param name="sceneManager"></param>
        public FadeInFadeOutEffect(SceneManager sceneManager)
            : base(sceneManager)
        {
            // Set to half of the maximum rather than the maximum itself, so this overlay draws
            // above almost everything while sums of z-order values do not overflow.
            ZOrder = float.MaxValue / 2;
        }
        #endregion

        /// <summary>
        /// Defines the color to fade.
        /// </summary>
        public Color FadeColor
        {
            get
            {
                return fadeColor;
            }
            set
            {
                this.fadeColor = value;
            }
        }

        /// <summary>
        /// Fades the effect from the fade color to normal colors over the given duration.
        /// </summary>
        public void FadeIn(float duration)
        {
            if (duration < 0)
                throw new ArgumentOutOfRangeException("duration");
            else if (duration == 0)
            {
                alpha = 0;
                fadeDirection = 0;
            }
            else
            {
                // The rate is in alpha per second, so a 2 second fade moves alpha by -0.5 every
                // second. Alpha starts from its current value, so a fade can reverse partway
                // through.
                this.fadeDirection = -1.0f / duration;
            }
        }

        /// <summary>
        /// Fades the effect to the fade color over the given duration.
        /// </summary>
        public void FadeOut(float duration)
        {
            if (duration < 0)
                throw new ArgumentOutOfRangeException("duration");
            else if (duration == 0)
            {
                alpha = 1;
                fadeDirection = 0;
            }
            else
            {
                this.fadeDirection = 1.0f / duration;
            }
        }
        #region Updating & Rendering
        /// <summary>
        /// Performs the fading process.
        /// </summary>
        /// <param name="elapsedTime"></param>
        public void Update(float elapsedTime)
        {
            // The direction is not reset when alpha reaches 0 or 1, so UpdateEnabled stays true
            // after a timed fade ends, and updates just clamp alpha.
            if (fadeDirection == 0)
                return;

            this.alpha += fadeDirection * elapsedTime;
            if (this.alpha > 1)
                alpha = 1;
            if (alpha < 0)
                alpha = 0;
        }

        /// <summary>
        /// Determines whether we are expecting update method call with the next frame.
        /// </summary>
        public bool UpdateEnabled
        {
            get
            {
                return (Math.Abs(this.fadeDirection) > float.Epsilon);
            }
        }

        /// <summary>
        /// Renders the Node.
        /// </summary>
        /// <param name="renderingSet"></param>
        public override int Render(IRenderWorkingSet renderingSet)
        {
            // A fully faded-in effect draws nothing, which avoids a full-screen draw every frame.
            if (alpha <= float.Epsilon)
                return 0;

            // For example, alpha 0.5 gives 127, since the byte cast truncates.
            Color geometricalColor = new Color(fadeColor.R, fadeColor.G, fadeColor.B, (byte)(alpha * 255));

            // The white texture is tinted by the color and scaled to the camera resolution, which
            // assumes it is 1x1 pixel so that it covers the whole screen.
            renderingSet.RenderServices.UIRenderer.DrawImage(EffectCache.WhiteTexture,
                Vector2.Zero,
                null,
                geometricalColor,
                0f, Vector2.Zero,
                new Vector2((float)renderingSet.Camera.Resolution.Width, (float)renderingSet.Camera.Resolution.Height));
            return 0;
        }
        #endregion
        #region Data Members
        Color fadeColor = Color.Black;

        /// <summary>
        /// Defines the direction which we are fading.
        /// </summary>
        float fadeDirection;

        /// <summary>
        /// Determines our alpha.
        /// </summary>
        float alpha;
        #endregion
    }
}
