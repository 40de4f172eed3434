/*
 * Sets up and tears down the device state and shader parameters for drawing particles as hardware
 * point sprites. The constructor fixes a 24-byte vertex layout and reads the adapter's largest
 * point size. GetParameters binds the named shader parameters. SetGlobalParameters feeds them
 * camera data, and the object setters supply per-draw values. OnBeginEffect switches on point
 * sprites, alpha blending, alpha testing and read-only depth. SetRenderStates then picks the blend
 * equation, and OnEndEffect switches point sprites off and restores depth writes and the blend
 * settings.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement.Parameters;
using SyroZo.SceneManagement.ParticleSystem;

namespace SyroZo.SceneManagement.EffectManagement
{
    /// <summary>
    /// Hardware accelerated particle effect
    /// </summary>
    public class PointSpriteParticleEffect : BaseEffect
    {
        #region Privates

        VertexDeclaration vertexDeclaration;
        MatrixEffectParameter viewMatrix;
        MatrixEffectParameter projectionMatrix;
        SingleEffectParameter viewportHeight;
        MatrixEffectParameter worldViewProjectionMatrix;

        Texture2DEffectParameter particleTexture;

        /// <summary>
        /// The 256 default is always replaced in the constructor by the hardware adapter's reported
        /// maximum, which is why a readonly field can still be assigned there.
        /// </summary>
        readonly float maxPointSize = 256;

        #endregion

        #region Public members

        /// <summary>
        /// Initializes a new instance of PointSpriteParticleEffect object
        /// </summary>
        /// <param name="effect">The raw effect</param>
        /// <param name="effectName">The name of the effect</param>
        public PointSpriteParticleEffect(Effect effect, string effectName)
            : base(effect, effectName)
        {
            // Declare the vertex format
            VertexElement[] vertexElements = new VertexElement[]
            {
                // Position: float3(12 bytes) // x,y,z position of quad
                new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),

                // Color: 4 bytes
                new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
                
                // Texture coordinate 0: float(4 bytes)
                new VertexElement(0, 16, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
                
                // Texture coordinate 1: float(4 bytes)
                new VertexElement(0, 20, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 1)
            };

            // The offsets add up to 12 + 4 + 4 + 4 = 24 bytes, which must stay equal to
            // VertexStride if any element is added or resized.
            vertexDeclaration = new VertexDeclaration(effect.GraphicsDevice, vertexElements);

            maxPointSize = GraphicsAdapter.DefaultAdapter.GetCapabilities(DeviceType.Hardware).MaxPointSize;
        }

        /// <summary>
        /// Sets the global parameters. Derived can can overrid this function to setup parameter for the current pass.
        /// </summary>
        public override void SetGlobalParameters(IRenderWorkingSet renderSet)
        {
            // Camera matrices are computed lazily, so reading them here rebuilds them only if a
            // camera property changed since the last read.
            this.viewMatrix.CurrentValue = renderSet.Camera.ViewMatrix;
            this.projectionMatrix.CurrentValue = renderSet.Camera.ProjectionMatrix;
            // The integer back-buffer height becomes a float. Through SingleEffectParameter the
            // value is skipped when it is unchanged, and it is silently ignored when the shader
            // has no ViewportHeight parameter.
            this.viewportHeight.CurrentValue = renderSet.Camera.Resolution.Height;
        }

        /// <summary>
        /// Sets the object parameters
        /// </summary>
        /// <param name="worldViewProjectionMatrix"></param>
        public void SetWorldViewProjectionMatrix(Matrix worldViewProjectionMatrix)
        {
            this.worldViewProjectionMatrix.CurrentValue = worldViewProjectionMatrix;
        }

        /// <summary>
        /// Sets the effect parameters specifically used by the particle system
        /// </summary>
        /// <param name="particleTexture"></param>
        public void SetParticleTexture(Texture2D particleTexture)
        {
            this.particleTexture.CurrentValue = particleTexture;
        }

        /// <summary>
        /// Only the blend function and destination factor change here. The source factor comes from
        /// OnBeginEffect, which sets SourceAlpha, so this is meant to be called after the effect
        /// begins.
        /// </summary>
        public void SetRenderStates(ParticleBlendingType blendingMode)
        {
            RenderState renderState = RawEffect.GraphicsDevice.RenderState;
            switch (blendingMode)
            {
                // Add with InverseSourceAlpha gives ordinary transparency: src*alpha +
                // dst*(1-alpha).
                case ParticleBlendingType.Normal:
                    renderState.BlendFunction = BlendFunction.Add;
                    renderState.DestinationBlend = Blend.InverseSourceAlpha;
                    break;
                // Adds src*alpha on top of dst, so overlapping particles brighten toward white.
                case ParticleBlendingType.Additive:
                    renderState.BlendFunction = BlendFunction.Add;
                    renderState.DestinationBlend = Blend.One;
                    break;
                // ReverseSubtract computes dst - src*alpha, darkening whatever lies behind the
                // particle.
                case ParticleBlendingType.Subtractive:
                    renderState.BlendFunction = BlendFunction.ReverseSubtract;
                    renderState.DestinationBlend = Blend.One;
                    break;
                // Any enum value outside the three handled cases throws instead of leaving the
                // previous blend state in place.
                default:
                    throw new ApplicationException("Invalid blending mode: " + blendingMode);
            }
        }

        #region Overrides

        /// <summary>
        /// Returns the size of a single vertex
        /// </summary>
        public override int VertexStride
        {
            get { return 24; }
        }

        #endregion

        #endregion

        #region Protected and Private members

        protected override VertexDeclaration VertexDeclaration
        {
            get { return this.vertexDeclaration; }
        }

        protected override void GetParameters()
        {
            // Each parameter uses the two-argument constructor, so existence is not checked and a
            // name missing from the shader only makes later value assignments no-ops.
            viewMatrix = new MatrixEffectParameter(this, "ViewMatrix");
            projectionMatrix = new MatrixEffectParameter(this, "ProjectionMatrix");
            viewportHeight = new SingleEffectParameter(this, "ViewportHeight");
            worldViewProjectionMatrix = new MatrixEffectParameter(this, "WorldViewProjectionMatrix");
            particleTexture = new Texture2DEffectParameter(this, "Texture");
        }

        protected override void OnBeginEffect()
        {
            // Configure the device render states
            RenderState renderState = RawEffect.GraphicsDevice.RenderState;
            renderState.PointSpriteEnable = true;
            renderState.PointSizeMin = 0;
            renderState.PointSizeMax = maxPointSize;

            renderState.AlphaBlendEnable = true;	// Enable alpha blending
            renderState.SourceBlend = Blend.SourceAlpha;

            // With ReferenceAlpha 0 and Greater, only fully transparent pixels are discarded, so
            // they leave no trace in the frame.
            renderState.AlphaTestEnable = true;		// Enable alpha testing 
            renderState.AlphaFunction = CompareFunction.Greater;
            renderState.ReferenceAlpha = 0;

            // Depth testing stays on so scene geometry hides particles, but depth writes are off
            // so overlapping translucent particles do not hide one another.
            renderState.DepthBufferEnable = true;	// Enable z-buffering
            renderState.DepthBufferWriteEnable = false;
        }

        protected override void OnEndEffect()
        {
            RenderState renderState = RawEffect.GraphicsDevice.RenderState;

            renderState.PointSpriteEnable = false;
            renderState.DepthBufferWriteEnable = true;

            // Puts the blend back to the Normal configuration no matter which mode SetRenderStates
            // chose during the effect.
            renderState.BlendFunction = BlendFunction.Add;
            renderState.SourceBlend = Blend.SourceAlpha;
            renderState.DestinationBlend = Blend.InverseSourceAlpha;
        }

        #endregion
    }
}
