/*
 * Produces the two paraboloid shadow maps of a point light and hands them to the scene effects.
 * RegisterForRendering keeps only shadow-pass SceneNodes whose bounding volume meets the light's.
 * PreProcess splits them by a plane through the light into a forward and a backward list and fixes
 * the light-space matrix and range. Render then draws each list into its own single-channel target
 * with a private depth buffer and restores the device. The class passes itself to each renderable
 * as its working set, so renderables see the Shadow pass and the effect opened by its
 * EffectManager.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.SceneManagement.EffectManagement.Parameters;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;

namespace SyroZo.SceneManagement
{
    /// <remarks>
    /// Renders ther shadow map, and stores it in a depth buffer, also controls the effect management to generate shadow maps.
    /// </remarks>
    class DualParabloidShadowRenderer : IShadowRenderer, IRenderWorkingSet
    {
        #region Fields

        #region Parent Renderer, Logic Set and Device
        
        /// <summary>
        /// Source of the lights, camera and render services; shadow settings are read through it
        /// every frame.
        /// </summary>
        PrimaryRenderWorkingSet primaryRenderSet;
        GraphicsDevice graphicsDevice;

        #endregion

        #region Render Targets, Depth Buffers And Textures

        RenderTarget2D forewardRenderTarget;
        RenderTarget2D backwardRenderTarget;

        DepthStencilBuffer depthBuffer;
        /// <summary>
        /// Holds the device's own depth buffer only while Render runs, so the finally block can put
        /// it back.
        /// </summary>
        DepthStencilBuffer previousDepthBuffer;
        
        /// <summary>
        /// Textures taken from the render targets after each pass; SetParametersForSceneRendering
        /// gives these to scene effects.
        /// </summary>
        Texture2D forewardShadowMap;
        Texture2D backwardShadowMap;
        #endregion

        #region Effects
        EffectManager effectManager;
        #endregion

        #region Semantics Values

        /// <summary>
        /// Set in PreProcess and read by both map generation and the scene pass, so they keep their
        /// last values in a frame where PreProcess returns early.
        /// </summary>
        Matrix lightSpaceTransformation;
        float maxShadowDistance;
        #endregion
       
        #region Shadow Casters

        List<RenderInstance> forewardHemisphereObjects = new List<RenderInstance>();
        List<RenderInstance> backwardHemisphereObjects = new List<RenderInstance>();
        /// <summary>
        /// Filled by RegisterForRendering and emptied once PreProcess has sorted them into the two
        /// hemisphere lists.
        /// </summary>
        List<RenderInstance> shadowCasters = new List<RenderInstance>();

        #endregion
        #endregion

        #region Constructor

        /// <summary>
        /// Creating the targets here copies the device's current depth-stencil format, so the
        /// device must already have a depth buffer at construction.
        /// </summary>
        public DualParabloidShadowRenderer(PrimaryRenderWorkingSet primaryRenderSet)
        {
            this.primaryRenderSet = primaryRenderSet;
            effectManager = new EffectManager(this);

            // Device
            graphicsDevice = primaryRenderSet.RenderServices.GraphicsDevice;
            
            // Render targets do not survive a lost device, so they are dropped on loss and rebuilt
            // on reset.
            primaryRenderSet.RenderServices.GraphicsDevice.DeviceLost += OnDeviceLost;
            primaryRenderSet.RenderServices.GraphicsDevice.DeviceReset += OnDeviceReset;

            CreateRenderTargets();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The effect must be an Object3DEffect, since the cast result is used directly. With
        /// shadows disabled or no caster light, both map slots get EffectCache's black texture
        /// while the matrix and range keep their last values.
        /// </summary>
        public void SetParametersForSceneRendering(IEffect effect)
        {
            if( !primaryRenderSet.RenderServices.RenderParameters.ShadowEnabled )
            {
                (effect as EffectManagement.Object3DEffect).SetShadowRenderingParameters(
                    lightSpaceTransformation,
                    maxShadowDistance,
                    RenderServices.RenderParameters.ShadowDepthBias,
                    EffectCache.BlackTexture,
                    EffectCache.BlackTexture);
                return;
            }

            if( primaryRenderSet.Lights.ShadowCasterLight == null )
            {
                (effect as EffectManagement.Object3DEffect).SetShadowRenderingParameters(
                    lightSpaceTransformation,
                    maxShadowDistance,
                    RenderServices.RenderParameters.ShadowDepthBias,
                    EffectCache.BlackTexture,
                    EffectCache.BlackTexture);
                return;
            }

            (effect as EffectManagement.Object3DEffect).SetShadowRenderingParameters(
                lightSpaceTransformation,
                maxShadowDistance,
                RenderServices.RenderParameters.ShadowDepthBias,
                forewardShadowMap,
                backwardShadowMap);
        }

        #endregion
        #region IShadowRenderer and IRenderWorkingSet Members

        public bool IsPrimary
        {
            get { return false; }
        }

        /// <summary>
        /// Renderables drawn through this set must not ask for a camera or lights; both getters
        /// throw.
        /// </summary>
        public ICamera Camera
        {
            get { throw new InvalidOperationException("This render set doesn't have a camera."); }
        }

        public LightCollection Lights
        {
            get { throw new InvalidOperationException("This render set doesn't have any lights."); }
        }
        
        public RenderServices RenderServices
        {
            get { return primaryRenderSet.RenderServices; }
        }

        public RenderPass? CurrentRenderPass
        {
            get { return RenderPass.Shadow; }
        }

        public IEffect CurrentEffect
        {
            get { return effectManager.CurrentEffect; }
        }

        public IShadowRenderer ShadowRenderer
        {
            get { return this; }
        }

        /// <summary>
        /// Runs after registration and before Render. When shadows are off or no light casts them
        /// it returns early and leaves the registered casters for Render to discard.
        /// </summary>
        public void PreProcess()
        {
            // Do nothing if we don't need to
            if (!primaryRenderSet.RenderServices.RenderParameters.ShadowEnabled ||
                primaryRenderSet.Lights.ShadowCasterLight == null )
                return;

            // Only point lights are supported; any other caster light type raises an exception
            // here.
            SyroZo.SceneManagement.PointLightSceneNode shadowCasterLight = primaryRenderSet.Lights.ShadowCasterLight as SyroZo.SceneManagement.PointLightSceneNode;

            if (shadowCasterLight == null)
                throw new ApplicationException("The shadow caster light is not a point light.");

            // Camera Facing rotation matrix
            Matrix cameraFacingRotationMatrix = GetCamerafacingRotationMatrix();

            // Calculate the intersetion stuff
            Vector3 pointOnPlane = shadowCasterLight.Position;
            // The separator normal starts as +Z and is turned by the camera-facing rotation; the
            // plane through the light position with that normal divides space into the two
            // paraboloid hemispheres.
            Vector3 cameraFacingNormalVector = new Vector3(0, 0, 1);
            cameraFacingNormalVector = Vector3.TransformNormal(cameraFacingNormalVector, cameraFacingRotationMatrix);
            Plane hemisphereSeperator = Misc.PlaneFromPointNormal(pointOnPlane, cameraFacingNormalVector);

            // Clear the lists
            forewardHemisphereObjects.Clear();
            backwardHemisphereObjects.Clear();

            foreach (RenderInstance objectParameter in shadowCasters)
            {
                // The cast does not fail for registered items because IsShadowCasterCulled rejects
                // anything that is not a SceneNode.
                PlaneIntersectionType intesection = (objectParameter.RenderableObject as SceneNode).BoundingVolume.GetPlaneRelationship(hemisphereSeperator);
                switch (intesection)
                {
                    case PlaneIntersectionType.Back:
                        backwardHemisphereObjects.Add(objectParameter);
                        break;
                    case PlaneIntersectionType.Front:
                        forewardHemisphereObjects.Add(objectParameter);
                        break;
                    // A caster straddling the plane goes into both lists, so it is drawn into both
                    // maps.
                    case PlaneIntersectionType.Intersecting:
                        backwardHemisphereObjects.Add(objectParameter);
                        forewardHemisphereObjects.Add(objectParameter);
                        break;
                    default:
                        throw new ApplicationException("Invalid intersection type.");
                }
            }

            // Clear the cache
            shadowCasters.Clear();

            // Calculate light statics
            lightSpaceTransformation = Matrix.CreateTranslation(-(shadowCasterLight.Position)) * Matrix.Invert(cameraFacingRotationMatrix);
            // The translation moves the light to the origin and the inverse rotation maps the
            // separator normal back onto +Z, so in light space the forward hemisphere lies along
            // +Z and the backward one along -Z. The light's range becomes the distance handed to
            // the effects.
            maxShadowDistance = shadowCasterLight.Range;
        }

        public void RegisterForRendering(RenderInstance renderParameters)
        {
            if (renderParameters.RenderPass != RenderPass.Shadow)
                throw new ApplicationException("This render set only accepts the shadow casters.");

            if (IsShadowCasterCulled(renderParameters.RenderableObject))
                return;

            shadowCasters.Add(renderParameters);
        }

        public void Render()
        {
            // Casters registered in a frame where shadows cannot be drawn are discarded here so
            // they do not pile up.
            if (primaryRenderSet.Lights.ShadowCasterLight == null ||
                !primaryRenderSet.RenderServices.RenderParameters.ShadowEnabled )
            {
                shadowCasters.Clear();
                return;
            }
            
            try
            {
                // Must come before the depth buffer swap, because recreating also replaces
                // depthBuffer.
                UpdateRenderTargetsIfNeeded();

                // The device buffer is exchanged for one sized to the shadow resolution, matching
                // the render targets.
                previousDepthBuffer = graphicsDevice.DepthStencilBuffer;
                graphicsDevice.DepthStencilBuffer = depthBuffer;

                GenerateForewardShadowMap();
                GenerateBackwardShadowMap();
            }
            finally
            {
                // Runs even if drawing throws: the back buffer is rebound, the saved depth buffer
                // returned and culling reset, since the generators change the cull mode.
                graphicsDevice.SetRenderTarget(0, null);
                if (previousDepthBuffer != null)
                    graphicsDevice.DepthStencilBuffer = previousDepthBuffer;
                previousDepthBuffer = null;
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace; // Turn it back to counterclockwise
            }
        }

        #endregion

        #region Private Methods
        
        #region Device and Render Target

        void OnDeviceReset(object sender, EventArgs e)
        {
            DestroyRenderTargets();
            CreateRenderTargets();
        }

        void OnDeviceLost(object sender, EventArgs e)
        {
            DestroyRenderTargets();
        }

        /// <summary>
        /// Both targets are square at ShadowResolution, one level, a single 32-bit float channel
        /// and no multisampling; the depth buffer has the same size.
        /// </summary>
        private void CreateRenderTargets()
        {
            // Create the render target and depth buffer

            int shadowRes = primaryRenderSet.RenderServices.RenderParameters.ShadowResolution;

            forewardRenderTarget = new RenderTarget2D(
                graphicsDevice,
                shadowRes,
                shadowRes,
                1,
                SurfaceFormat.Single,
                MultiSampleType.None,
                0);
            backwardRenderTarget = new RenderTarget2D(
                graphicsDevice,
                shadowRes,
                shadowRes,
                1,
                SurfaceFormat.Single,
                MultiSampleType.None,
                0);
            depthBuffer = new DepthStencilBuffer(
                graphicsDevice,
                shadowRes,
                shadowRes,
                graphicsDevice.DepthStencilBuffer.Format);
        }

        /// <summary>
        /// Only each Dispose is guarded by its if; the null assignment on the same line always
        /// runs, so every reference, including the textures taken from the targets, is cleared on
        /// each call.
        /// </summary>
        private void DestroyRenderTargets()
        {
            if (forewardRenderTarget != null && !forewardRenderTarget.IsDisposed)
                forewardRenderTarget.Dispose(); forewardRenderTarget = null;
            if (backwardRenderTarget != null && !backwardRenderTarget.IsDisposed)
                backwardRenderTarget.Dispose(); backwardRenderTarget = null;
            if (depthBuffer != null && !depthBuffer.IsDisposed)
                depthBuffer.Dispose(); depthBuffer = null;
            if (forewardShadowMap != null && !forewardShadowMap.IsDisposed)
                forewardShadowMap.Dispose(); forewardShadowMap = null;
            if (backwardShadowMap != null && !backwardShadowMap.IsDisposed)
                backwardShadowMap.Dispose(); backwardShadowMap = null;
        }

        #endregion

        private bool IsShadowCasterCulled(IRenderable renderableObject)
        {
            SceneNode renderableObjectNode = renderableObject as SceneNode;
            
            if (renderableObjectNode == null)
                return true; // We only accept SceneNode derived objects

            // No light or it doesn't cast a shadow
            if (primaryRenderSet.Lights.ShadowCasterLight == null )
                return true;

            // Culled when the light's bounding volume does not intersect the object's.
            return !primaryRenderSet.Lights.ShadowCasterLight.BoundingVolume.Intersects(renderableObjectNode.BoundingVolume);
        }

        /// <summary>
        /// Only the forward target is checked. Example: ShadowResolution raised from 512 to 1024
        /// leaves a width of 512 that no longer matches, so both targets and the depth buffer are
        /// rebuilt.
        /// </summary>
        private void UpdateRenderTargetsIfNeeded()
        {
            // If needed recreate it
            if (forewardRenderTarget != null && !forewardRenderTarget.IsDisposed &&
                forewardRenderTarget.Width == primaryRenderSet.RenderServices.RenderParameters.ShadowResolution )
                return;

            // Otherwise recreate the render target
            DestroyRenderTargets();
            CreateRenderTargets();
        }

        /// <summary>
        /// Chooses the separator plane's orientation. If the camera is closer to the light than a
        /// third of its range (range 30: under 10) or the light lies behind the view direction
        /// (negative dot product), a billboard rotation is used whose +Z row is the camera's view
        /// direction, with translation zeroed so only rotation remains. Otherwise a quarter turn
        /// about X tips +Z onto the vertical axis, making the plane horizontal through the light.
        /// </summary>
        private Matrix GetCamerafacingRotationMatrix()
        {
            ICamera camera = primaryRenderSet.Camera;
            SyroZo.SceneManagement.PointLightSceneNode shadowCasterLight = primaryRenderSet.Lights.ShadowCasterLight as SyroZo.SceneManagement.PointLightSceneNode;

            Vector3 CameraToLight = shadowCasterLight.Position - camera.Position;
            Vector3 CameraToObject = camera.Target - camera.Position;
            if (CameraToLight.Length() < shadowCasterLight.Range / 3 ||
                Vector3.Dot(CameraToLight, CameraToObject) < 0)
            {
                Matrix CamerafacingRotationMatrix = Matrix.CreateBillboard(
                    camera.Target,
                    camera.Position,
                    camera.UpVector,
                    Vector3.Normalize( camera.Target - camera.Position ) ); // we don't have to reverse the direction vector cause it doesn't matter much
                
                CamerafacingRotationMatrix.Translation = Vector3.Zero;

                return CamerafacingRotationMatrix;
            }
            else
            {
                return Matrix.CreateRotationX(MathHelper.PiOver2);
            }
        }

        private void GenerateForewardShadowMap()
        {
            graphicsDevice.SetRenderTarget(0, forewardRenderTarget);
            graphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1.0f, 0);
            graphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
            RenderShadowCasters( forewardHemisphereObjects, 1.0f );
            // Unbinding the target before GetTexture lets the texture hold what was just drawn.
            graphicsDevice.SetRenderTarget(0, null);

            forewardShadowMap = forewardRenderTarget.GetTexture();
        }

        private void GenerateBackwardShadowMap()
        {
            graphicsDevice.SetRenderTarget(0, backwardRenderTarget);
            graphicsDevice.Clear(ClearOptions.DepthBuffer | ClearOptions.Target, Color.White, 1.0f, 0);

            // -1 selects the backward paraboloid; its cull mode is set per effect in
            // SetShadowMapGenerationEffectParameters.
            RenderShadowCasters( backwardHemisphereObjects, -1.0f );
            graphicsDevice.SetRenderTarget(0, null);

            backwardShadowMap = backwardRenderTarget.GetTexture();
        }

        /// <summary>
        /// Reports the caster count to the debug data, then draws each instance with this set as
        /// its working set. Shadow parameters are pushed only when BeginEffect returns true, and
        /// EndEffect is called once after the loop.
        /// </summary>
        void RenderShadowCasters(List<RenderInstance> currentParabloidShadowCasters, float currentParabloidDirection)
        {
            RenderServices.RenderDebugData.RegisterShadowCasterObjectRender(currentParabloidShadowCasters.Count);
            foreach (RenderInstance objectParameter in currentParabloidShadowCasters)
            {
                if( effectManager.BeginEffect(objectParameter.EffectName) )
                    SetShadowMapGenerationEffectParameters( currentParabloidDirection );

                objectParameter.RenderableObject.Render(this);
            }
            effectManager.EndEffect();
        }

        void SetShadowMapGenerationEffectParameters(float currentParabloidDirection)
        {
            (effectManager.CurrentEffect as EffectManagement.Object3DEffect).SetShadowMapGenerationParameters(
                lightSpaceTransformation,
                maxShadowDistance,
                currentParabloidDirection);

            // A negative direction (backward map) culls clockwise faces and a positive one
            // counter-clockwise faces, replacing the mode set before the forward pass.
            if (currentParabloidDirection < 0)
                graphicsDevice.RenderState.CullMode = CullMode.CullClockwiseFace;
            else
                graphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;
        }

        #endregion
    }
}
