/*
 * Bundles the graphics device, content manager and the helper renderers built on them, plus render
 * settings and debug counters, into one object that render sets share.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SyroZo.SceneManagement.PostEffects;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.RenderManagement
{
    public class RenderServices
    {
        GraphicsDevice graphicsDevice;
        ContentManager contentManager;
        PostEffectRenderer postEffectRenderer;
        UIRenderer uiRenderer;
        LineRenderer lineRenderer;

        /// <summary>
        /// Created once per instance and returned by reference, so a change made through
        /// RenderParameters is seen by every holder of this RenderServices.
        /// </summary>
        RenderParameters renderParameters = new RenderParameters();
        RenderDebugData renderDebugData = new RenderDebugData();

        /// <summary>
        /// The UI, post-effect and line renderers are all built at once on the given device; the
        /// post-effect renderer also receives the content manager.
        /// </summary>
        public RenderServices( GraphicsDevice graphicsDevice, ContentManager contentManager )
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            uiRenderer = new UIRenderer(graphicsDevice);
            postEffectRenderer = new PostEffectRenderer(graphicsDevice, contentManager);
            lineRenderer = new LineRenderer(graphicsDevice);
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDevice; }
        }

        public ContentManager ContentManager
        {
            get { return contentManager; }
        }

        public PostEffectRenderer PostEffectRenderer
        {
            get { return postEffectRenderer; }
        }

        public UIRenderer UIRenderer
        {
            get { return uiRenderer; }
        }

        public LineRenderer LineRenderer
        {
            get { return lineRenderer; }
        }

        public RenderParameters RenderParameters
        {
            get { return renderParameters; }
        }

        public RenderDebugData RenderDebugData
        {
            get { return renderDebugData; }
        }
    }
}
