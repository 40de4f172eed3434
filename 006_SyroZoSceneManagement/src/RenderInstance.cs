using System;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// A render instance, which is an object holding information about how to render a renderable object of the scene.
    /// </summary>
    /// <remarks>
    /// This object holds the following information:
    ///   - The renderable object itself.
    ///   - The render pass (for example, Shadow Map Creation).
    ///   - The key to find the effect to render the object.
    ///   - Whether the object needs a specific camera as the render target.
    /// </remarks>
    public class RenderInstance
    {
        /// <summary>
        /// The effect name is the lookup key into the effect cache; the camera may be null when no
        /// specific render target is needed.
        /// </summary>
        public RenderInstance(IRenderable renderableObject, RenderPass renderPass, String effectName, ICamera neededCameraRenderTarget)
        {
            this.renderableObject = renderableObject;
            this.renderPass = renderPass;
            this.effectName = effectName;
            this.neededCameraRenderTarget = neededCameraRenderTarget;
            // Starts at zero and is assigned later by internal code, for example for
            // distance-based ordering.
            this.distanceSquareToCamera = 0f;
        }

        IRenderable renderableObject;

        /// <summary>
        /// The renderable object itself, which is either a SceneNode or something that follows the IRenderable interface.
        /// </summary>
        public IRenderable RenderableObject
        {
            get { return renderableObject; }
        }

        RenderPass renderPass;

        /// <summary>
        /// The render pass for the render instance (see Renderer for more details about render passes).
        /// </summary>
        public RenderPass RenderPass
        {
            get { return renderPass; }
        }

        String effectName;

        /// <summary>
        /// The key to find the effect used to render.
        /// </summary>
        /// <seealso cref="EffectCache" />
        public String EffectName
        {
            get { return effectName; }
        }

        ICamera neededCameraRenderTarget;

        /// <summary>
        /// The camera needed as render target.
        /// </summary>
        public ICamera NeededCameraRenderTarget
        {
            get { return neededCameraRenderTarget; }
        }

        float distanceSquareToCamera;

        internal float DistanceSquareToCamera
        {
            get { return distanceSquareToCamera; }
            set { distanceSquareToCamera = value; }
        }
    }
}
