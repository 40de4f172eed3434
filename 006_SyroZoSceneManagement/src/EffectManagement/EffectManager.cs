/*
 * Tracks the one effect currently begun on a render working set. BeginEffect ends any different
 * active effect, fetches the named one from EffectCache, begins it and sets depth and alpha-blend
 * device states for the current render pass. EndEffect ends the effect and clears the slot. Asking
 * again for the active name keeps it running without beginning it a second time.
 */
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.EffectManagement
{
    public class EffectManager
    {
        /// <summary>
        /// Passed to each effect's Begin; also the route to the graphics device and the current
        /// render pass.
        /// </summary>
        IRenderWorkingSet renderSet;
        IEffect currentEffect;

        public EffectManager(IRenderWorkingSet renderSet)
	    {
            this.renderSet = renderSet;
	    }

        public IEffect CurrentEffect
        {
            get { return currentEffect; }
        }

        /// <returns>true: a valid effect given, false: an empty string</returns>
        public bool BeginEffect(string effectName)
        {
            // Returns false for a repeat of the active name, for a null or empty name, and when
            // EffectCache yields null; true only when a new effect was begun.
            if (currentEffect != null)
            {
                //Effect is active
                if (currentEffect.Name == effectName)
                {
                    //Effect is aleady started to be executed
                    return false;
                }
                
                EndEffect();
            }

            // Checked after the ending step above, so a null or empty name ends the active effect
            // and leaves none selected.
            if (string.IsNullOrEmpty(effectName))
            {
                //No effect is selected
                return false;
            }

            currentEffect = EffectCache.GetEffect(effectName);

            if (currentEffect != null)
            {
                currentEffect.Begin(renderSet);

                //Set some render states in device  
                switch (renderSet.CurrentRenderPass)
                {
                    // Sky and UI draw without depth testing or depth writes and with alpha
                    // blending on.
                    case RenderPass.Sky:
                    case RenderPass.UI:
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferEnable = false;
                        renderSet.RenderServices.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                        break;
                    case RenderPass.Transparent:
                        //Due to shaders have been made in advance, setting these extra parameters should not be needed.
                        //But, they are need to set anyway.
                        //Multiple blending is require for uniformity
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferEnable = true;
                        renderSet.RenderServices.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                        break;
                    // Debug does not touch DepthBufferEnable, so it keeps whatever the previous
                    // pass set.
                    case RenderPass.Debug:
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                        renderSet.RenderServices.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                        break;

                    case RenderPass.Shadow:
                    case RenderPass.Solid:
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
                        renderSet.RenderServices.GraphicsDevice.RenderState.DepthBufferEnable = true;
                        renderSet.RenderServices.GraphicsDevice.RenderState.AlphaBlendEnable = false;
                        break;

                    // Particle, BackgroundUI and a null CurrentRenderPass leave device states
                    // unchanged.
                    default:
                        break;
                }

                renderSet.RenderServices.RenderDebugData.RegisterAnEffectChange();

                return true;
            }


            return false;
        }

        public void EndEffect()
        {
            if (currentEffect == null)
            {
                return;
            }
            
            currentEffect.End();
            currentEffect = null;
        }

        public void Reset()
        {
        }
    }
}
