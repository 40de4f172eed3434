/*
 * Builds the rendering stack when constructed. Initialize creates the SceneManager and its
 * RenderServices, sets default post-effect and shadow parameters, and loads shaders and textures
 * from the engine content into EffectCache. It finishes by attaching a primary camera.
 * ComplyWithConfiguration later maps the graphics options onto shadows, post effects and the
 * device gamma ramp, while UpdateBrightness reapplies only the gamma. The DiskServices on the
 * passed GameServices must already be usable during construction, and ConfigurationServices must
 * be usable when the options are applied.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using FreedomQuest.Common.Configuration;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.Utilities.Core;
using Runtime = System.Runtime.InteropServices;

namespace FreedomQuest.Common.Services
{
    public class GraphicsServices
    {
        #region Attributes

        /// <summary>
        /// Back reference used to reach disk content during Initialize and game options afterwards.
        /// </summary>
        GameServices gameServices;
        GraphicsDeviceManager graphicsDeviceManager;
        /// <summary>
        /// Created in Initialize, so it is set by the time the constructor returns.
        /// </summary>
        SceneManager sceneManager;
        #endregion

        #region Constructors

        public GraphicsServices(GameServices gameServices, GraphicsDeviceManager graphicsDeviceManager)
        {
            this.gameServices = gameServices;
            this.graphicsDeviceManager = graphicsDeviceManager;

            this.Initialize();
        }

        #endregion

        #region Operations

        internal void ComplyWithConfiguration()
        {
            GameOptions gameOptions = this.gameServices.ConfigurationServices.GameOptions;
            #region Shadow Options

            // Each enabled quality level sets its resolution in pixels. Disabled keeps the
            // previous resolution and only turns shadows off, and an unknown value throws.
            switch (gameOptions.GraphisOptions.ShadowQuality)
            {
                case ShadowQuality.Disabled:
                    this.sceneManager.RenderServices.RenderParameters.ShadowEnabled = false;
                    break;
                case ShadowQuality.On512:
                    this.sceneManager.RenderServices.RenderParameters.ShadowResolution = 512;
                    this.sceneManager.RenderServices.RenderParameters.ShadowEnabled = true;
                    break;
                case ShadowQuality.On1024:
                    this.sceneManager.RenderServices.RenderParameters.ShadowResolution = 1024;
                    this.sceneManager.RenderServices.RenderParameters.ShadowEnabled = true;
                    break;
                case ShadowQuality.On2048:
                    this.sceneManager.RenderServices.RenderParameters.ShadowResolution = 2048;
                    this.sceneManager.RenderServices.RenderParameters.ShadowEnabled = true;
                    break;
                default:
                    throw new ApplicationException("Invalid shadow quality: " + gameOptions.GraphisOptions.ShadowQuality);
            }

            #endregion
            #region PostEffects Options

            this.sceneManager.RenderServices.PostEffectRenderer.Enabled = gameOptions.GraphisOptions.PostEffectsEnabled;

            #endregion

            // The brightness option is used as the gamma value of the ramp built by SetGammaRamp.
            SetGammaRamp(this.graphicsDeviceManager.GraphicsDevice, gameOptions.GraphisOptions.Brightness);
        }

        internal void UpdateBrightness()
        {
            GameOptions gameOptions = this.gameServices.ConfigurationServices.GameOptions;
            SetGammaRamp(this.graphicsDeviceManager.GraphicsDevice, gameOptions.GraphisOptions.Brightness);
        }

        #endregion

        #region Properties

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return this.graphicsDeviceManager; }
        }
        public SceneManager SceneManager
        {
            get { return this.sceneManager; }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Fills red, green and blue with the same curve, 65535 × (i/255)^(1/gamma). With gamma 1
        /// the curve is linear. With gamma 2 and i = 64, 0.251^0.5 ≈ 0.501 gives about 32836, which
        /// brightens the midtones. Indexes 0 through 254 are written, and any later entries keep
        /// the values read from the device.
        /// </summary>
        private static void SetGammaRamp(GraphicsDevice graphiceDevice, float gamma)
        {
            const uint GAMMA_RAMP_LENGTH = 255;
            const float SHORT_MAX_VALUE = 65535.0f;

            GammaRamp gammaRamp = graphiceDevice.GetGammaRamp();
            short[] red = gammaRamp.GetRed();
            short[] green = gammaRamp.GetGreen();
            short[] blue = gammaRamp.GetBlue();

            for (uint i = 0; i < GAMMA_RAMP_LENGTH; ++i)
            {
                float value = SHORT_MAX_VALUE * (float)Math.Pow(((float)i / (float)GAMMA_RAMP_LENGTH), 1.0f / gamma);

                // Clamping keeps the value within ushort range before the cast.
                value = MathHelper.Clamp(value, 0.0f, SHORT_MAX_VALUE);

                // The device ramp stores shorts, so the unsigned level is reinterpreted bit for
                // bit. For example, 65535 becomes -1 and 32836 becomes -32700.
                short shortValue = GraphicsServices.ConvertToShort((ushort)value);
                red[i] = shortValue;
                green[i] = shortValue;
                blue[i] = shortValue;
            }

            gammaRamp.SetRed(red);
            gammaRamp.SetGreen(green);
            gammaRamp.SetBlue(blue);

            graphiceDevice.SetGammaRamp(true, gammaRamp);
        }
        /// <summary>
        /// Pins the boxed ushort and reads its two bytes back as a short, which gives the same bits
        /// as an unchecked cast. For example, 40000 becomes -25536.
        /// </summary>
        private static short ConvertToShort(ushort value)
        {
            // The handle must be freed after the read. Otherwise the boxed value stays pinned.
            Runtime.GCHandle handle = Runtime.GCHandle.Alloc(value, Runtime.GCHandleType.Pinned);
            IntPtr intPtr = handle.AddrOfPinnedObject();
            short intValue = (short)Runtime.Marshal.PtrToStructure(intPtr, typeof(short));
            handle.Free();

            return intValue;
        }

        private void Initialize()
        {
            var contentManager = this.gameServices.DiskServices.EngineContent;
            this.sceneManager = new SceneManager(new RenderServices(this.graphicsDeviceManager.GraphicsDevice, contentManager));

            // These are startup defaults. ComplyWithConfiguration overrides the post-effect switch
            // and the shadow settings later.
            this.sceneManager.RenderServices.PostEffectRenderer.ClearGlowMap = false;
            this.sceneManager.RenderServices.PostEffectRenderer.Enabled = true;
            this.sceneManager.RenderServices.PostEffectRenderer.UseGlowMapping = true;

            this.sceneManager.RenderServices.RenderParameters.ShadowEnabled = true;
            this.sceneManager.RenderServices.RenderParameters.ShadowResolution = 1024;
            this.sceneManager.RenderServices.RenderParameters.FogEnabled = false;

            {
                // Each shader is loaded by asset name and registered under the same name in
                // EffectCache, which the renderer draws from.
                var effect = contentManager.Load<Effect>("StaticMesh");
                StaticMeshEffect staticMeshEffect = new StaticMeshEffect(effect, "StaticMesh");
                EffectCache.RegisterEffect(staticMeshEffect);
            }
            {
                var effect = contentManager.Load<Effect>("SkinnedMesh");
                SkinnedMeshEffect skinnedMeshEffect = new SkinnedMeshEffect(effect, "SkinnedMesh");
                EffectCache.RegisterEffect(skinnedMeshEffect);
            }
            {
                var effect = contentManager.Load<Effect>("PointSpriteParticle");
                PointSpriteParticleEffect particleEffect = new PointSpriteParticleEffect(effect, "PointSpriteParticle");
                EffectCache.RegisterEffect(particleEffect);
            }
            {
                var effect = contentManager.Load<Effect>("Line");
                LineEffect lineEffect = new LineEffect(effect, "Line");
                EffectCache.RegisterEffect(lineEffect);
            }
            {
                // The plain white and black textures are registered separately in EffectCache.
                var texture = contentManager.Load<Texture2D>("white");
                EffectCache.RegisterWhiteTexture(texture);
            }
            {
                var texture = contentManager.Load<Texture2D>("black");
                EffectCache.RegisterBlackTexture(texture);
            }
            // The scene gets its primary camera last, after the effects are registered.
            this.sceneManager.PrimaryCamera = new CameraSceneNode(this.sceneManager);
        }

        #endregion
    }
}
