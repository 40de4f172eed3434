using System;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderManagement
{
    /// <summary>
    /// Provides data related to rendering, which is mainly used for debugging and performance measuring purposes.
    /// </summary>
    public class RenderDebugData
    {
        /// <summary>
        /// The frame rate is recomputed at most about once per this many time units of elapsed
        /// time.
        /// </summary>
        private const Single minTimeBetweenFrameRateUpdates = 1;

        private Int32 numberOfPolygonsRendered = 0;
        private Int32 numberOfPolygonsRenderedThisFrame = 0;

        private Int32 numberOf3DObjectsRendered = 0;
        private Int32 numberOf3DObjectsRenderedThisFrame = 0;

        private Int32 numberOfShadowCasterObjectsRendered;
        private Int32 numberOfShadowCasterObjectsRenderedThisFrame;

        private Int32 numberOfUIObjectsRendered = 0;
        private Int32 numberOfUIObjectsRenderedThisFrame = 0;

        private Int32 numberOfEffectChanges = 0;
        private Int32 numberOfEffectChangesInThisFrame = 0;

        private Single frameRate = 0;
        private Single timeSinceLastFrameRateUpdate = 0;
        private Single numberOfFramesSinceLastFrameRateUpdate = 0;

        /// <summary>
        /// Resets most of the performance measuring data so that it starts counting again
        /// for the next frame.
        /// </summary>
        public void ResetPerformanceData(float elapsedTime)
        {
            // Each completed-frame total takes its per-frame counter, which is then zeroed, so the
            // getters always report the previous frame.
            this.numberOfPolygonsRendered = this.numberOfPolygonsRenderedThisFrame;
            this.numberOfPolygonsRenderedThisFrame = 0;

            this.numberOf3DObjectsRendered = this.numberOf3DObjectsRenderedThisFrame;
            this.numberOf3DObjectsRenderedThisFrame = 0;

            this.numberOfShadowCasterObjectsRendered = this.numberOfShadowCasterObjectsRenderedThisFrame;
            this.numberOfShadowCasterObjectsRenderedThisFrame = 0;

            this.numberOfUIObjectsRendered = this.numberOfUIObjectsRenderedThisFrame;
            this.numberOfUIObjectsRenderedThisFrame = 0;

            this.numberOfEffectChanges = this.numberOfEffectChangesInThisFrame;
            this.numberOfEffectChangesInThisFrame = 0;

            this.UpdateFrameRate(elapsedTime);
        }

        /// <summary>
        /// Register a polygon render of the given count.
        /// </summary>
        /// <param name="numberOfPolygons">The number of polygons we rendered.</param>
        public void RegisterPolygonRender(Int32 numberOfPolygons)
        {
            this.numberOfPolygonsRenderedThisFrame += numberOfPolygons;
        }

        /// <summary>
        /// Register a single 3D objec render.
        /// </summary>
        public void Register3DObjectRender(Int32 numberOf3DObjects)
        {
            this.numberOf3DObjectsRenderedThisFrame += numberOf3DObjects;
        }

        /// <summary>
        /// Register a single shadow caster object render.
        /// </summary>
        public void RegisterShadowCasterObjectRender(Int32 numberOfShadowCasters)
        {
            this.numberOfShadowCasterObjectsRenderedThisFrame += numberOfShadowCasters;
        }

        /// <summary>
        /// Register the rendering of a single UI object.
        /// </summary>
        public void RegisterUIObjectRender(Int32 numberOfUIObjects)
        {
            this.numberOfUIObjectsRenderedThisFrame += numberOfUIObjects;
        }

        /// <summary>
        /// Register the change of an effect.
        /// </summary>
        public void RegisterAnEffectChange()
        {
            this.numberOfEffectChangesInThisFrame++;
        }

        /// <summary>
        /// Gets the number of polygons we render, which may be a
        /// different number for every frame.
        /// </summary>
        public Int32 NumberOfPolygonsRendered
        {
            get { return this.numberOfPolygonsRendered; }
        }

        /// <summary>
        /// Gets the number of objects we render, which may be a
        /// different number for every frame.
        /// </summary>
        public Int32 NumberOf3DObjectsRendered
        {
            get { return this.numberOf3DObjectsRendered; }
        }

        /// <summary>
        /// Gets the number of shadow caster objects we render, which is a sum
        /// for the skinned, static and terrain renderers.
        /// </summary>
        public Int32 NumberOfShadowCasterObjectsRendered
        {
            get { return this.numberOfShadowCasterObjectsRendered; }
        }

        /// <summary>
        /// Gets the number of UI objects we render.
        /// </summary>
        public Int32 NumberOfUIObjectsRendered
        {
            get { return this.numberOfUIObjectsRendered; }
        }

        /// <summary>
        /// Gets the number of effect changes we have.
        /// </summary>
        public Int32 NumberOfEffectChanges
        {
            get { return this.numberOfEffectChanges; }
        }

        public Single FrameRate
        {
            get { return this.frameRate; }
        }

        private void UpdateFrameRate(Single elapsedTime)
        {
            // Accumulates until the window reaches the minimum, then resets both accumulators.
            this.numberOfFramesSinceLastFrameRateUpdate++;
            this.timeSinceLastFrameRateUpdate += elapsedTime;

            if (this.timeSinceLastFrameRateUpdate >= minTimeBetweenFrameRateUpdates)
            {
                // Average over the window: for example, 62 frames over 1.02 gives about 60.8. The
                // frame count is a float, so the division is not integer.
                this.frameRate = numberOfFramesSinceLastFrameRateUpdate / this.timeSinceLastFrameRateUpdate;
                this.timeSinceLastFrameRateUpdate = 0;
                this.numberOfFramesSinceLastFrameRateUpdate = 0;
            }
        }
    }
}
