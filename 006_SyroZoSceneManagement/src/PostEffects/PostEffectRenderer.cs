using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.PostEffects
{
    /// <summary>
    /// Applies bloom (extract, horizontal blur, vertical blur, combine) and optional frame feedback
    /// to the resolved back buffer. It owns its render targets and rebuilds them when the device is
    /// lost or reset.
    /// </summary>
    public class PostEffectRenderer
    {
        private GraphicsDevice graphicsDevice;
        private ContentManager contentManager;
        private SpriteBatch spriteBatch;
        private Effect bloomExtractEffect;
        private Effect bloomCombineEffect;
        private Effect gaussianBlurEffect;
        private Effect frameFeedbackEffect;
        
        private ResolveTexture2D resolveTarget;

        private RenderTarget2D renderTarget1;
        private RenderTarget2D renderTarget2;

        private BloomSettings settings = BloomSettings.PresetSettings[0];
        private bool enabled = true;

        private IntermediateBuffer showBuffer = IntermediateBuffer.FinalResult;

        // Specifies if we should use a glow map to mask out what gets bloomed
        private bool useGlowMapping = true;

        // Frame feedback
        private bool useFrameFeedback;
        /// <summary>
        /// Also limits the shader inputs: the shader receives Frame1 to Frame4, the frames after
        /// the current one.
        /// </summary>
        private int maxFeedbackFrames = 5;
        private List<ResolveTexture2D> feedbackFrames = new List<ResolveTexture2D>();

        // Frame skipping
        private bool getFeedbackFrameeveryOtherFrame;
        private bool gotFrameLastTime;
        
        // Optimization
        private bool clearGlowMap;

        // GLowmap
        private RenderTarget2D glowMapRenderTarget;

        // Render buffers
        public enum IntermediateBuffer
        {
            PreBloom,
            BlurredHorizontally,
            BlurredBothWays,
            FinalResult,
        }
       
        public PostEffectRenderer(GraphicsDevice graphicsDevice, ContentManager contentManager)
        {
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;

            Initialize();
        }

        public BloomSettings Settings
        {
            get { return this.settings; }
            set { this.settings = value; }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public IntermediateBuffer ShowBuffer
        {
            get { return this.showBuffer; }
            set { this.showBuffer = value; }
        }

        public bool UseGlowMapping
        {
            get { return this.useGlowMapping; }
            set { this.useGlowMapping = value; }
        }

        public bool UseFrameFeedback
        {
            get { return this.useFrameFeedback; }
            set
            {
                // Toggling drops every stored frame. RenderFrameFeedback then refills the history
                // one frame at a time, starting from zero.
                if (this.useFrameFeedback == value)
                {
                    return;
                }

                this.useFrameFeedback = value;

                DestroyFeedbackFrames();
            }
        }

        public bool ClearGlowMap
        {
            get { return this.clearGlowMap; }
            set { this.clearGlowMap = value; }
        }

        // Init
        void Initialize()
        {
            // Render targets do not survive a device loss, so they are released on loss and
            // rebuilt on reset.
            this.graphicsDevice.DeviceLost += new System.EventHandler(OnGraphicsDeviceLost);
            this.graphicsDevice.DeviceReset += new System.EventHandler(OnGraphicsDeviceReset);

            this.spriteBatch = new SpriteBatch(this.graphicsDevice);

            this.bloomExtractEffect = this.contentManager.Load<Effect>("BloomExtract");
            this.bloomCombineEffect = this.contentManager.Load<Effect>("BloomCombine");
            this.gaussianBlurEffect = this.contentManager.Load<Effect>("GaussianBlur");
            this.frameFeedbackEffect = this.contentManager.Load<Effect>("FrameFeedback");

            CreateRenderTargets();
        }

        void CreateRenderTargets()
        {
            int width = this.graphicsDevice.PresentationParameters.BackBufferWidth;
            int height = this.graphicsDevice.PresentationParameters.BackBufferHeight;
            SurfaceFormat format = this.graphicsDevice.PresentationParameters.BackBufferFormat;

            this.resolveTarget = new ResolveTexture2D(this.graphicsDevice,
                                                      width,
                                                      height,
                                                      1,
                                                      format);

            // Fills the feedback history in advance so the first frames do not allocate.
            for (int i = 0; i < this.maxFeedbackFrames; i++)
            {
                ResolveTexture2D tempFrame = new ResolveTexture2D(this.graphicsDevice,
                                                                  this.graphicsDevice.PresentationParameters.BackBufferWidth,
                                                                  this.graphicsDevice.PresentationParameters.BackBufferHeight,
                                                                  1,
                                                                  this.graphicsDevice.PresentationParameters.BackBufferFormat);
                this.feedbackFrames.Add(tempFrame);
            }

            // The bloom passes run at half resolution. For example, 1280x720 gives 640x360
            // targets, which cuts blur cost to about a quarter.
            width /= 2;
            height /= 2;

            this.renderTarget1 = new RenderTarget2D(this.graphicsDevice,
                                                            width, height, 1,
                                                            format,
                                                            this.graphicsDevice.PresentationParameters.MultiSampleType,
                                                            this.graphicsDevice.PresentationParameters.MultiSampleQuality);

            this.renderTarget2 = new RenderTarget2D(this.graphicsDevice,
                                                            width, height, 1,
                                                            format,
                                                            this.graphicsDevice.PresentationParameters.MultiSampleType,
                                                            this.graphicsDevice.PresentationParameters.MultiSampleQuality);
        }

        void DestroyRenderTargets()
        {
            // Each resource is checked for null and disposal separately, so this can run again
            // after a partial teardown.
            if (this.resolveTarget != null && !this.resolveTarget.IsDisposed)
            {
                this.resolveTarget.Dispose();
            }

            this.resolveTarget = null;

            if (this.glowMapRenderTarget != null && !this.glowMapRenderTarget.IsDisposed)
            {
                this.glowMapRenderTarget.Dispose();
            }

            this.glowMapRenderTarget = null;

            if (this.renderTarget1 != null && !this.renderTarget1.IsDisposed)
            {
                this.renderTarget1.Dispose();
            }

            this.renderTarget1 = null;

            if (this.renderTarget2 != null && !this.renderTarget2.IsDisposed)
            {
                this.renderTarget2.Dispose();
            }

            this.renderTarget2 = null;

            DestroyFeedbackFrames();
        }

        void DestroyFeedbackFrames()
        {
            while (this.feedbackFrames.Count > 0)
            {
                Texture2D frame = this.feedbackFrames[0];
                // Removes from the front until the list is empty, so the list is empty afterwards
                // even when frames were already disposed.
                this.feedbackFrames.RemoveAt(0);
                if (frame != null && !frame.IsDisposed)
                {
                    frame.Dispose();
                }
            }
        }

        void OnGraphicsDeviceReset(object sender, EventArgs e)
        {
            DestroyRenderTargets();
            CreateRenderTargets();
        }

        void OnGraphicsDeviceLost(object sender, EventArgs e)
        {
            DestroyRenderTargets();
        }


        internal void PrepareGlowMap(bool forceClearGlowMap, Color backBufferColor)
        {
            // With the effect off, the back buffer still has to be cleared here, because Render
            // will not draw over it.
            if (!this.enabled)
            {
                this.graphicsDevice.Clear(backBufferColor);
                return;
            }

            if (!this.useGlowMapping)
            {
                this.graphicsDevice.Clear(backBufferColor);
            }
        }

        public void Render()
        {
            if (!this.enabled)
            {
                return;
            }

            // Resolve the scene into a texture
            this.graphicsDevice.ResolveBackBuffer(this.resolveTarget);

            Texture2D glowTexture = this.GetGlowTexture();

            // Pass 1: draw the scene into rendertarget 1, using a
            // shader that extracts only the brightest parts of the image.
            this.bloomExtractEffect.Parameters["BloomThreshold"].SetValue(
                Settings.BloomThreshold);
            // With no glow map, a black texture is bound instead, so the parameter always holds a
            // valid texture.
            this.bloomExtractEffect.Parameters["GlowMap"].SetValue(glowTexture);

            DrawFullscreenQuad(this.resolveTarget,
                               this.renderTarget1,
                               this.bloomExtractEffect,
                               IntermediateBuffer.PreBloom);

            // Pass 2: draw from rendertarget 1 into rendertarget 2,
            // using a shader to apply a horizontal gaussian blur filter.
            SetBlurEffectParameters(1.0f / renderTarget1.Width, 0);

            DrawFullscreenQuad(renderTarget1.GetTexture(),
                               renderTarget2,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredHorizontally);

            // Pass 3: draw from rendertarget 2 back into rendertarget 1,
            // using a shader to apply a vertical gaussian blur filter.
            SetBlurEffectParameters(0, 1.0f / renderTarget1.Height);

            DrawFullscreenQuad(renderTarget2.GetTexture(),
                               renderTarget1,
                               gaussianBlurEffect,
                               IntermediateBuffer.BlurredBothWays);

            // Target 0 goes back to the back buffer before the combine pass, which draws there.
            graphicsDevice.SetRenderTarget(0, null);

            // Pass 4: draw both rendertarget 1 and the original scene
            // image back into the main backbuffer, using a shader that
            // combines them to produce the final bloomed result.
            EffectParameterCollection parameters = this.bloomCombineEffect.Parameters;

            parameters["BloomIntensity"].SetValue(Settings.BloomIntensity);
            parameters["BaseIntensity"].SetValue(Settings.BaseIntensity);
            parameters["BloomSaturation"].SetValue(Settings.BloomSaturation);
            parameters["BaseSaturation"].SetValue(Settings.BaseSaturation);

            // The unblurred scene goes to sampler 1; SpriteBatch binds the blurred texture to
            // sampler 0.
            this.graphicsDevice.Textures[1] = this.resolveTarget;

            Viewport viewport = this.graphicsDevice.Viewport;

            DrawFullscreenQuad(renderTarget1.GetTexture(),
                               viewport.Width, viewport.Height,
                               bloomCombineEffect, IntermediateBuffer.FinalResult);

            // Feedback resolves the back buffer after bloom, so stored frames already include
            // bloom.
            RenderFrameFeedback();
        }

        private Texture2D GetGlowTexture()
        {
            Texture2D glowTexture;

            if (this.useGlowMapping && this.glowMapRenderTarget != null)
            {
                // Resolve the glow map into a texture
                this.graphicsDevice.SetRenderTarget(1, null);

                glowTexture = glowMapRenderTarget.GetTexture();
            }
            else
            {
                glowTexture = EffectCache.BlackTexture;
            }

            return glowTexture;
        }

        private void RenderFrameFeedback()
        {
            if (!useFrameFeedback)
            {
                return;
            }

            bool hasLostContent = false;
            // Because the post effect renderer is instanced per graphics device
            // service provider, we won't have to worry about race conditions
            // related to device resets. While iterating the frames, if one of
            // them is lost, all of the textures are lost and destroyed.
            foreach (Texture2D frame in this.feedbackFrames)
            {
                // A disposed frame means the device dropped the textures, so the whole history is
                // discarded and rebuilt.
                if (frame == null || frame.IsDisposed)
                {
                    hasLostContent = true;
                    break;
                }
            }

            if (hasLostContent)
            {
                DestroyFeedbackFrames();
                return;
            }

            {
                // Frame skipping
                if (this.getFeedbackFrameeveryOtherFrame == false ||
                    (this.getFeedbackFrameeveryOtherFrame && this.gotFrameLastTime == false))
                {
                    this.gotFrameLastTime = true;

                    // Resolve the frame buffer into a texture
                    ResolveTexture2D frame = null;
                    // Once the history is full, the oldest texture is reused for the new capture
                    // instead of allocating a new one.
                    if (feedbackFrames.Count == this.maxFeedbackFrames)
                    {
                        frame = this.feedbackFrames[this.maxFeedbackFrames - 1];
                        feedbackFrames.RemoveAt(this.maxFeedbackFrames - 1);
                    }
                    else
                    {
                        // this may cause super high memory usage for adapters without dedicated memory.
                        PresentationParameters pp = this.graphicsDevice.PresentationParameters;
                        
                        // Last frame is not there, we need to create it
                        frame = new ResolveTexture2D(this.graphicsDevice,
                                                          pp.BackBufferWidth,
                                                          pp.BackBufferHeight,
                                                          1,
                                                          pp.BackBufferFormat);
                    }
                    this.graphicsDevice.ResolveBackBuffer(frame);

                    // Store it in array
                    this.feedbackFrames.Insert(0, frame);
                }
                else
                {
                    this.gotFrameLastTime = false;
                }
                
                
                {
                    {
                        // Apply the frame feedback and copy the result to the backbuffer
                        if (this.feedbackFrames.Count >= 2)
                        {
                            EffectParameterCollection parameters = frameFeedbackEffect.Parameters;
                            parameters["NumberOfFeedbackFrames"].SetValue(this.feedbackFrames.Count);
                            parameters["Frame1"].SetValue(this.feedbackFrames[1]);
                            if (this.feedbackFrames.Count >= 3)
                            {
                                parameters["Frame2"].SetValue(this.feedbackFrames[2]);
                            }
                            if (this.feedbackFrames.Count >= 4)
                            {
                                parameters["Frame3"].SetValue(this.feedbackFrames[3]);
                            }
                            if (this.feedbackFrames.Count >= 5)
                            {
                                parameters["Frame4"].SetValue(this.feedbackFrames[4]);
                            }

                            // Apply the motion blur and draw the result to the backbuffer
                            Viewport viewport = this.graphicsDevice.Viewport;

                            DrawFullscreenQuad(this.feedbackFrames[0], 
                                               viewport.Width, viewport.Height,
                                               frameFeedbackEffect, 
                                               IntermediateBuffer.FinalResult);
                        }
                    }
                }
            }
        }

        void DrawFullscreenQuad(Texture2D texture, RenderTarget2D renderTarget,
                                        Effect effect, IntermediateBuffer currentBuffer)
        {
            graphicsDevice.SetRenderTarget(0, renderTarget);

            DrawFullscreenQuad(texture, renderTarget.Width, renderTarget.Height, effect, currentBuffer);

            graphicsDevice.SetRenderTarget(0, null);
        }

        void DrawFullscreenQuad(Texture2D texture, int width, int height, Effect effect, IntermediateBuffer currentBuffer)
        {
            // Begin the custom effect, if it is currently enabled. If the user
            // has selected one of the show intermediate buffer options, we still
            // draw the quad to make sure the image will end up on the screen,
            // but might need to skip applying the custom pixel shader.
            spriteBatch.Begin(SpriteBlendMode.None, SpriteSortMode.Immediate, SaveStateMode.None);

            // Compares enum order: passes later than the selected buffer draw the texture
            // unchanged, so intermediate results can be viewed.
            if (showBuffer >= currentBuffer)
            {
                // Start the current effect
                effect.Begin();
                effect.CurrentTechnique.Passes[0].Begin();
            }

            // Draw the quad
            spriteBatch.Draw(texture, new Rectangle(0, 0, width, height), Color.White);
            spriteBatch.End();

            // End the effect
            if (showBuffer >= currentBuffer)
            {
                // Stop the current effect
                effect.CurrentTechnique.Passes[0].End();
                effect.End();
            }
        }

        // Helper for computing the gaussian blur filter
        void SetBlurEffectParameters(float dx, float dy)
        {
            EffectParameter weightsParameter, offsetsParameter;

            // Look up the sample weight and offset effect parameters.
            weightsParameter = gaussianBlurEffect.Parameters["SampleWeights"];
            offsetsParameter = gaussianBlurEffect.Parameters["SampleOffsets"];

            // Look up how many samples our gaussian blur effect supports.
            int sampleCount = weightsParameter.Elements.Count;

            // Create temporary arrays for computing our filter settings.
            float[] sampleWeights = new float[sampleCount];
            Vector2[] sampleOffsets = new Vector2[sampleCount];

            // The first sample always has a zero offset.
            sampleWeights[0] = ComputeGaussian(0);
            sampleOffsets[0] = new Vector2(0);

            // Maintain a sum of all the weighting values.
            float totalWeights = sampleWeights[0];

            // Add pairs of additional sample taps, positioned
            // along a line in both directions from the center.
            for (int i = 0; i < sampleCount / 2; i++)
            {
                // Store weights for the positive and negative taps.
                float weight = ComputeGaussian(i + 1);

                sampleWeights[i * 2 + 1] = weight;
                sampleWeights[i * 2 + 2] = weight;

                totalWeights += weight * 2;

                // To get the maximum amount of blurring from a limited number of
                // pixel shader samples, we take advantage of the bilinear filtering
                // hardware inside the texture fetch unit. If we position our texture
                // coordinates exactly halfway between two texels, the filtering unit
                // will average them for us, giving two samples for the price of one.
                // This allows us to step in units of two texels per sample, rather
                // than just one at a time. The 1.5 offset kicks things off by
                // positioning us nicely in between two texels.
                float sampleOffset = i * 2 + 1.5f;

                Vector2 delta = new Vector2(dx, dy) * sampleOffset;

                // Store texture coordinate offsets for the positive and negative taps.
                sampleOffsets[i * 2 + 1] = delta;
                sampleOffsets[i * 2 + 2] = -delta;
            }

            // Normalize the list of sample weightings, so they will always sum to one.
            for (int i = 0; i < sampleWeights.Length; i++)
            {
                // Normalising keeps overall brightness the same whatever the blur amount.
                sampleWeights[i] /= totalWeights;
            }

            // Tell the effect about our new filter settings.
            weightsParameter.SetValue(sampleWeights);
            offsetsParameter.SetValue(sampleOffsets);
        }

        /// <summary>
        /// Computes a single entry of the gaussian filter
        /// using the value in settings
        /// </summary>
        /// <param name="n">The index in gaussian filter</param>
        /// <returns>The coefficient</returns>
        float ComputeGaussian(float n)
        {
            float theta = settings.BlurAmount;

            // BlurAmount is used as theta in both places, so it has to be non-zero or the result
            // is not finite.
            return (float)(1.0 / Math.Sqrt(2 * Math.PI * theta) *
                           Math.Exp(-(n * n) / (2 * theta * theta)));
        }
    }
}
