#region Using Statements
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using SyroZo.ContentObjects;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.SceneManagement.RenderManagement;
using System.Collections.Generic;
#endregion

namespace SyroZo.SceneManagement
{
    /// <summary>
    /// This class represents a working set who is a primary render working set. That is,
    /// it doesn't render to any render target or render to the backbuffer.
    /// </summary>
    public class PrimaryRenderWorkingSet:IRenderWorkingSet
    {
        #region Constructor
        /// <summary>
        /// Costructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager to which this working set belongs.</param>
        internal PrimaryRenderWorkingSet(SceneManager sceneManager)
        {
            // The registerer, effect manager and shadow renderer are all handed this working set,
            // so it must be fully assigned before any of them reads back through it.
            this.sceneManager = sceneManager;
            this.lights = new LightCollection(this);
            this.effectManager = new EffectManager(this);
            this.renderableRegisterer = new RenderRegisterer(this);
            this.shadowRenderer = new DualParabloidShadowRenderer(this); 
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the instance of renderservices in which this working set is being used.
        /// </summary>
        public RenderServices RenderServices
        {
            get
            {
                return this.sceneManager.RenderServices;
            }
        }

        /// <summary>
        /// Gets wether this working set is the primary working set, that is, it doesn't render to any 
        /// render target or render to the backbuffer.
        /// </summary>
        public bool IsPrimary
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the active camera that will be used in the rendering of this working set.
        /// </summary>
        public ICamera Camera
        {
            get
            {
                return this.sceneManager.PrimaryCamera;
            }
        }

        /// <summary>
        /// Gets the active lights make up this working set.
        /// </summary>
        public LightCollection Lights
        {
            get
            {
                return this.lights;
            }
        }

        /// <summary>
        /// Gets the shadow renderer for this working set.
        /// </summary>
        public IShadowRenderer ShadowRenderer
        {
            get
            {
                return this.shadowRenderer;
            }
        }

        /// <summary>
        /// Gets the current pass that is being rendering in this working set.
        /// </summary>
        public RenderPass? CurrentRenderPass
        {
            get
            {
                return currentRenderPass;
            }
        }

        /// <summary>
        /// Gets the effect currently active.
        /// </summary>
        public IEffect CurrentEffect
        {
            get
            {
                return this.effectManager.CurrentEffect;
            }
        }
        #endregion

        #region Private Data Members
        /// <summary>
        /// The scene manager to which this working set belongs..
        /// </summary>
        private SceneManager sceneManager;

        /// <summary>
        /// The lights make up this working set.
        /// </summary>
        private LightCollection lights;

        /// <summary>
        /// The shadow renderer.
        /// </summary>
        private IShadowRenderer shadowRenderer;

        /// <summary>
        /// Registration handler of active renderable objects.
        /// </summary>
        private RenderRegisterer renderableRegisterer;

        /// <summary>
        /// The current render pass.
        /// </summary>
        private RenderPass? currentRenderPass = null;

        /// <summary>
        /// Handles the effects.
        /// </summary>
        private EffectManager effectManager;

        #endregion

        #region Public Methods

        /// <summary>
        /// Prepares the working set for rendering. This must be called only once each frame update.
        /// </summary>
        public void PreProcess()
        {
            // Lights are narrowed from the scene's full list first, so renderables registering
            // below can already see the active lights.
            this.lights.PreProcess(sceneManager.AllLights);
            if (this.renderableRegisterer == null)
                this.renderableRegisterer = new RenderRegisterer(this);
            // The registerer is reused across frames; clearing it stops last frame's instances
            // from being drawn twice.
            this.renderableRegisterer.Clear();

            // Each renderable decides its own pass and calls back into RegisterForRendering on
            // this working set.
            foreach (IRenderable renderable in sceneManager.AllRenderableNodes)
                renderable.RegisterForRendering(this);

            // Registration must be finished before this call, since it works on the whole set of
            // instances gathered this frame.
            this.renderableRegisterer.PreProcess();

            // IsPrimary is always true here, so the shadow renderer is always preprocessed.
            if (IsPrimary)
                (this.shadowRenderer as IRenderWorkingSet).PreProcess();

        }

        /// <summary>
        /// Renders this working set.
        /// </summary>
        public void Render()
        {
            // A disposed or lost device cannot be drawn to, so the whole frame is skipped rather
            // than failing part way through.
            if (this.RenderServices.GraphicsDevice.IsDisposed)
                return;

            if (this.RenderServices.GraphicsDevice.GraphicsDeviceStatus != GraphicsDeviceStatus.Normal)
                return;

            
            // The shadow map is generated before the scene passes, because the solid and
            // transparent passes may sample it.
            GenerateShadowMap();
            RenderDependencies();
            RenderThisWorkingSet();
        }

        /// <summary>
        /// Registers an object for rendering. Only active render instances are accepted.
        /// </summary>
        /// <param name="renderParameters">An item for the scene manager to sort and render.</param>
        public void RegisterForRendering(RenderInstance renderParameters)
        {
            // Shadow instances go only to the shadow renderer and never reach the normal pass
            // lists. When shadows are disabled they are dropped outright.
            if (renderParameters.RenderPass == RenderPass.Shadow)
            {
                if (this.RenderServices.RenderParameters.ShadowEnabled && IsPrimary)
                {
                    (this.shadowRenderer as IRenderWorkingSet).RegisterForRendering(renderParameters);
                }
            }
            else
            {
                renderableRegisterer.RegisterForRendering(renderParameters);
            }
        } 

        #endregion

        #region Private Methods

        /// <summary>
        /// Render working sets that this working set depends on.
        /// </summary>
        private void RenderDependencies()
        {
        }

        /// <summary>
        /// Renders the current working set.
        /// </summary>
        private void RenderThisWorkingSet()
        {
            // The order here is the draw order. Sky comes before solids, solids before
            // transparents and particles, and post effects are applied before debug lines and UI
            // so that those two stay unprocessed.
            PrepareGlowMap();

            RenderBackgroundUI();

            RenderSky();
            RenderSolidObjects();
            RenderTransparentObjects();
            RenderParticles();
            ApplyPostProcess();

            RenderDebugData();
            RenderUI();
        }

        /// <summary>
        /// Clears the scene.
        /// </summary>
        private void PrepareGlowMap()
        {
            // The glow map is told whether any background UI exists this frame, using the pass
            // list built during PreProcess.
            bool renderableInForground = false;
            List<RenderInstance> forgrounds = this.renderableRegisterer.GetObjectsInPass(RenderPass.BackgroundUI);
            if (forgrounds != null && forgrounds.Count > 0)
                renderableInForground = true;
            RenderServices.PostEffectRenderer.PrepareGlowMap(renderableInForground, sceneManager.RenderServices.RenderParameters.ClearBackBufferColor);

            // Clearing happens after the glow map is prepared and before background UI is drawn,
            // so the background UI lands on the cleared buffer.
            if (sceneManager.RenderServices.RenderParameters.ClearBackBufferEnabled)
                sceneManager.RenderServices.GraphicsDevice.Clear(sceneManager.RenderServices.RenderParameters.ClearBackBufferColor);
        }

        /// <summary>
        /// Generates shadows.
        /// </summary>
        private void GenerateShadowMap()
        {
            if (!IsPrimary || !RenderServices.RenderParameters.ShadowEnabled)
                return;

            // The current pass is set before rendering, because effects pick their technique from
            // CurrentRenderPass.
            this.currentRenderPass = RenderPass.Shadow;
            (this.shadowRenderer as IRenderWorkingSet).Render();
        }

        /// <summary>
        /// Renders UI.
        /// </summary>
        private void RenderBackgroundUI()
        {
            // Background UI is drawn inside its own Begin/End pair, separate from the foreground
            // UI batch.
            this.RenderServices.UIRenderer.Begin();
            RenderObjectsInPass(RenderPass.BackgroundUI);
            this.RenderServices.UIRenderer.End();
        }

        /// <summary>
        /// Renders the sky.
        /// </summary>
        private void RenderSky()
        {
            RenderObjectsInPass(RenderPass.Sky);
        }

        /// <summary>
        /// Renders the solid objects.
        /// </summary>
        private void RenderSolidObjects()
        {
            RenderObjectsInPass(RenderPass.Solid);
        }

        /// <summary>
        /// Renders the transparent objects.
        /// </summary>
        private void RenderTransparentObjects()
        {
            RenderObjectsInPass(RenderPass.Transparent);
        }

        /// <summary>
        /// Renders the particle system.
        /// </summary>
        private void RenderParticles()
        {
            RenderObjectsInPass(RenderPass.Particle);
        }

        /// <summary>
        /// Applies post processings.
        /// </summary>
        private void ApplyPostProcess()
        {
            RenderServices.PostEffectRenderer.Render();
        }

        /// <summary>
        /// Renders 3D debug data.
        /// </summary>
        private void RenderDebugData()
        {
            // The line renderer takes the working set at End, so lines are drawn with this set's
            // camera.
            this.RenderServices.LineRenderer.Begin();
            RenderObjectsInPass(RenderPass.Debug);
            RenderServices.LineRenderer.End(this);
        }


        /// <summary>
        /// Renders UI.
        /// </summary>
        private void RenderUI()
        {
            if (!IsPrimary)
                return;

            this.RenderServices.UIRenderer.Begin();
            RenderObjectsInPass(RenderPass.UI);
            this.RenderServices.UIRenderer.End();
        }


        /// <summary>
        /// Renders all registered objects in the specified render pass.
        /// </summary>
        /// <param name="renderPass">The specified render pass.</param>
        private void RenderObjectsInPass(RenderPass renderPass)
        {
            // The pass is recorded even when the list is empty, so CurrentRenderPass always names
            // the last pass that was visited.
            this.currentRenderPass = renderPass;
            List<RenderInstance> allObjects = this.renderableRegisterer.GetObjectsInPass(renderPass);
            // With nothing to draw, no effect is begun and no statistics are recorded.
            if (allObjects == null || allObjects.Count == 0)
                return;

            if (renderPass == RenderPass.UI || renderPass == RenderPass.BackgroundUI)
                this.RenderServices.RenderDebugData.RegisterUIObjectRender(allObjects.Count);
            if (renderPass == RenderPass.Particle || renderPass == RenderPass.Solid || renderPass == RenderPass.Transparent || renderPass == RenderPass.Sky)
                this.RenderServices.RenderDebugData.Register3DObjectRender(allObjects.Count);

            foreach (RenderInstance renderable in allObjects)
            {
                // Global parameters are set only when BeginEffect reports true, so they are not
                // reapplied for every instance that shares the same effect.
                if (effectManager.BeginEffect(renderable.EffectName))
                    effectManager.CurrentEffect.SetGlobalParameters(this);
                this.RenderServices.RenderDebugData.
                    RegisterPolygonRender(renderable.RenderableObject.Render(this));
            }

            // One EndEffect closes the last effect begun in this pass. No effect stays open into
            // the next pass.
            effectManager.EndEffect();
        } 
        #endregion
    }
}
