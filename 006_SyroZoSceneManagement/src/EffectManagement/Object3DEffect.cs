/*
 * Base for 3D effects that wraps named shader constants in typed parameter objects and fills them
 * from the rendering set. GetParameters() binds every wrapper by its shader name and
 * GetTechniques() looks up the no-shadow technique. SetGlobalParameters() then writes camera,
 * light, fog and shadow values in that order, while per-object values such as the world matrix and
 * material go through the public accessors and setters. Subclasses drop whole groups through the
 * Has…Parameters flags, and may replace the camera step by overriding SetCameraParameters().
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement.Parameters;
using SyroZo.SceneManagement.RenderableNodes;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.EffectManagement
{
    public abstract class Object3DEffect : BaseEffect
    {
        #region Fields

        #region Parameters
        //Local / World relative parameters
        private MatrixEffectParameter worldMatrix;
        private Vector4EffectParameter materialDiffuse;
        private Vector4EffectParameter materialAmbient;
        private Vector4EffectParameter materialEmissive;
        private Vector4EffectParameter materialSpecularColor;
        private SingleEffectParameter materialSpecularPower;
        private BooleanEffectParameter needsAlphaBlending;
        private Texture2DEffectParameter diffuseTexture;
        private Texture2DEffectParameter glowMap;
        private Vector4EffectParameter vertexColorAddition;

        // camera
        internal MatrixEffectParameter viewMatrix;
        internal MatrixEffectParameter projectionMatrix;
        internal MatrixEffectParameter worldViewProjectionMatrix;
        internal MatrixEffectParameter viewProjectionMatrix;
        internal Vector3EffectParameter viewerPosition;

        // lighting
        private Vector4EffectParameter ambientLight;
        private Vector4ArrayEffectParameter pointLights;
        private Vector4ArrayEffectParameter pointLightsDiffuse;
        private Int32EffectParameter currentNumberOfLights;

        private SingleEffectParameter alphaClip;

        // fog
        private BooleanEffectParameter fogEnabled;
        private Vector4EffectParameter fogColor;
        private SingleEffectParameter fogStart;
        private SingleEffectParameter fogEnd;

        // shadowing
        private MatrixEffectParameter lightSpaceTransformation;
        private SingleEffectParameter maxShadowDistance;
        private SingleEffectParameter parabloidDirection;
        private SingleEffectParameter depthBias;
        private Texture2DEffectParameter forewardShadowMap;
        private Texture2DEffectParameter backwardShadowMap;

        #endregion

        //Techniques
        EffectTechnique renderSceneWithoutShadowTechnique;

        #endregion

        #region Properties

        /// <summary>
        /// These three flags gate SetFogParameters, SetLightParameters and SetShadowParameters: a
        /// subclass returning false skips that group entirely, so its shader values are never
        /// written.
        /// </summary>
        protected abstract Boolean HasFogParameters { get; }

        protected abstract Boolean HasLightingParameters { get; }

        protected abstract Boolean HasShadowParameters { get; }

        #region Parameter Accessors

        public MatrixEffectParameter WorldMatrix
        {
            get { return worldMatrix; }
        }

        public Vector4EffectParameter MaterialDiffuse
        {
            get { return materialDiffuse; }
        }

        public Vector4EffectParameter MaterialAmbient
        {
            get { return materialAmbient; }
        }

        public Vector4EffectParameter MaterialEmissive
        {
            get { return materialEmissive; }
        }

        public Vector4EffectParameter MaterialSpecularColor
        {
            get { return materialSpecularColor; }
        }

        public SingleEffectParameter MaterialSpecularPower
        {
            get { return materialSpecularPower; }
        }

        public BooleanEffectParameter NeedsAlphaBlending
        {
            get { return needsAlphaBlending; }
        }

        public Texture2DEffectParameter DiffuseTexture
        {
            get { return diffuseTexture; }
        }

        public Texture2DEffectParameter GlowMap
        {
            get { return glowMap; }
        }

        public Vector4EffectParameter VertexColorAddition
        {
            get { return vertexColorAddition; }
        }

        #endregion

        #endregion

        #region Initalize



        protected Object3DEffect(Effect effect, string effectName)
            : base(effect, effectName)
        {
        }


        #region Accessing Modes
        /// <summary>
        /// Each wrapper is bound by the exact shader constant name; the setter of a wrapper whose
        /// CheckForParameterExistance() reports false returns without writing anything.
        /// </summary>
        protected override void GetParameters()
        {
            worldMatrix = new MatrixEffectParameter(this, "WorldMatrix");
            viewMatrix = new MatrixEffectParameter(this, "ViewMatrix");
            projectionMatrix = new MatrixEffectParameter(this, "ProjectionMatrix");
            worldViewProjectionMatrix = new MatrixEffectParameter(this, "WorldViewProjectionMatrix");
            viewProjectionMatrix = new MatrixEffectParameter(this, "ViewProjectionMatrix");
            viewerPosition = new Vector3EffectParameter(this, "ViewerPosition");

            ambientLight = new Vector4EffectParameter(this, "AmbientLight");
            // Both light arrays hold 16 slots, matching the 16-element arrays that
            // SetLightParameters() fills and hands over.
            pointLights = new Vector4ArrayEffectParameter(this, "PointLights", 16);
            pointLightsDiffuse = new Vector4ArrayEffectParameter(this, "PointLightsDiffuse", 16);
            currentNumberOfLights = new Int32EffectParameter(this, "CurrentNumberOfLights");

            materialDiffuse = new Vector4EffectParameter(this, "MaterialDiffuse");
            materialAmbient = new Vector4EffectParameter(this, "MaterialAmbient");
            materialEmissive = new Vector4EffectParameter(this, "MaterialEmissive");
            materialSpecularColor = new Vector4EffectParameter(this, "MaterialSpecularColor");
            materialSpecularPower = new SingleEffectParameter(this, "MaterialSpecularPower");
            needsAlphaBlending = new BooleanEffectParameter(this, "NeedsAlphaBlending");
            alphaClip = new SingleEffectParameter(this, "AlphaClip");

            diffuseTexture = new Texture2DEffectParameter(this, "DiffuseTexture");
            glowMap = new Texture2DEffectParameter(this, "GlowMap");

            
            fogEnabled = new BooleanEffectParameter(this, "FogEnabled");
            fogColor = new Vector4EffectParameter(this, "FogColor");
            fogStart = new SingleEffectParameter(this, "FogStart");
            fogEnd = new SingleEffectParameter(this, "FogEnd");

            lightSpaceTransformation = new MatrixEffectParameter(this, "LightSpaceTransformation");
            maxShadowDistance = new SingleEffectParameter(this, "MaxShadowDistance");
            parabloidDirection = new SingleEffectParameter(this, "ParabloidDirection");
            depthBias = new SingleEffectParameter(this, "DepthBias");
            forewardShadowMap = new Texture2DEffectParameter(this, "ForewardShadowMap");
            backwardShadowMap = new Texture2DEffectParameter(this, "BackwardShadowMap");

            vertexColorAddition = new Vector4EffectParameter(this, "VertexColorAddition");
        }

        protected override void GetTechniques()
        {
            base.GetTechniques();
            //Getting the surface shader.
            renderSceneWithoutShadowTechnique = RawEffect.Techniques["RenderSceneWithoutShadow"];
        }

        /// <summary>
        /// The no-shadow technique is chosen only outside the shadow pass, when shadows are off or
        /// there is no shadow-casting light, and only if the shader provides it. Example: a solid
        /// pass with ShadowEnabled true but no ShadowCasterLight takes it; the same pass with a
        /// caster, or any shadow pass, defers to the base class.
        /// </summary>
        protected override EffectTechnique GetTechnique(IRenderWorkingSet renderingSet)
        {
            if (renderingSet.CurrentRenderPass.Value != RenderPass.Shadow
                && (renderingSet.RenderServices.RenderParameters.ShadowEnabled == false ||
                    renderingSet.Lights.ShadowCasterLight == null)
                && renderSceneWithoutShadowTechnique != null)
                return renderSceneWithoutShadowTechnique;
            return base.GetTechnique(renderingSet);
        }
        #endregion
        #endregion

        #region Implementation
        /// <summary>
        /// Runs the four groups in a fixed order; each of the last three returns early when its
        /// Has…Parameters flag is false, so for an effect with all three false only the camera step
        /// writes anything.
        /// </summary>
        public override void SetGlobalParameters(IRenderWorkingSet renderSet)
        {
            SetCameraParameters(renderSet);
            SetLightParameters(renderSet);
            SetFogParameters(renderSet);
            SetShadowParameters(renderSet);
        }

        protected virtual void SetCameraParameters(IRenderWorkingSet renderSet)
        {
            viewMatrix.CurrentValue = renderSet.Camera.ViewMatrix;
            projectionMatrix.CurrentValue = renderSet.Camera.ProjectionMatrix;
            // XNA uses row vectors, so View * Projection applies the view transform first and the
            // projection second.
            viewProjectionMatrix.CurrentValue = renderSet.Camera.ViewMatrix * renderSet.Camera.ProjectionMatrix;
            viewerPosition.CurrentValue = renderSet.Camera.Position;
        }

        /// <summary>
        /// Reused on every call rather than reallocated; the same arrays are handed to the array
        /// parameters each time.
        /// </summary>
        Vector4[] pointLightsValue = new Vector4[16];
        Vector4[] pointLightsDiffuseValue = new Vector4[16];
        ///Implement the light parameters depending its concerns
        void SetLightParameters(IRenderWorkingSet renderSet)
        {
            if (!HasLightingParameters) return;

            ambientLight.CurrentValue =
                renderSet.RenderServices.RenderParameters.AmbientLight.ToVector4();

            // The active-light count is sent with the arrays, since slots past it may still hold
            // values from an earlier call that had more lights.
            currentNumberOfLights.CurrentValue = renderSet.Lights.ActiveLights.Count;

            // Slot 0 is cleared so that with no active lights the loop leaves a zero vector there
            // rather than an earlier call's first light.
            pointLightsValue[0] = new Vector4(0);
            pointLightsDiffuseValue[0] = new Vector4(0);
            for (int i = 0; i < renderSet.Lights.ActiveLights.Count; i++)
            {

                PointLightSceneNode pl = renderSet.Lights.ActiveLights[i] as PointLightSceneNode;
                // xyz carries the light position and w its range; the diffuse entry is colour
                // scaled by intensity, e.g. a white light at intensity 0.5 gives (0.5, 0.5, 0.5,
                // 0.5).
                pointLightsValue[i] = new Vector4(pl.Position, pl.Range);
                pointLightsDiffuseValue[i] = pl.Color.ToVector4() * pl.Intensity;
            }

            pointLights.CurrentValue = pointLightsValue;
            pointLightsDiffuse.CurrentValue = pointLightsDiffuseValue;
        }

        //pass variables to the effect
        void SetFogParameters(IRenderWorkingSet renderSet)
        {
            if (!HasFogParameters) return;

            // FogEnabled is always sent, but colour, start and end are only updated while fog is
            // on, so after turning fog off they keep their last values.
            fogEnabled.CurrentValue = renderSet.RenderServices.RenderParameters.FogEnabled;
            if (renderSet.RenderServices.RenderParameters.FogEnabled)
            {
                fogColor.CurrentValue = renderSet.RenderServices.RenderParameters.FogColor.ToVector4();
                fogStart.CurrentValue = renderSet.RenderServices.RenderParameters.FogStart;
                fogEnd.CurrentValue = renderSet.RenderServices.RenderParameters.FogEnd;
            }
        }

        void SetShadowParameters(IRenderWorkingSet renderSet)
        {
            if (!HasShadowParameters) return;
            if (!renderSet.RenderServices.RenderParameters.ShadowEnabled) return;
            // Only solid and transparent passes hand this effect to the shadow renderer; the
            // shadow pass and any other pass leave the shadow values as they are.
            switch (renderSet.CurrentRenderPass)
            {
                case RenderPass.Solid:
                case RenderPass.Transparent:
                    renderSet.ShadowRenderer.SetParametersForSceneRendering(this);
                    break;
                default:
                    break;
            }
        }

        public void SetNeedsAlphaBlending(Boolean needsAlphaBlending)
        {
            this.needsAlphaBlending.CurrentValue = needsAlphaBlending;
        }

        /// <summary>
        /// Only texture, glow map, diffuse colour and specular power come from the material;
        /// ambient, emissive and specular colour are left to their accessors.
        /// </summary>
        public void SetMaterialProperties(MaterialProperties materialProperties)
        {
            this.diffuseTexture.CurrentValue = materialProperties.DiffuseTexture;
            this.glowMap.CurrentValue = materialProperties.GlowMap;
            this.materialDiffuse.CurrentValue = materialProperties.MaterialDiffuse.Value;
            this.materialSpecularPower.CurrentValue = materialProperties.MaterialSpecularPower.Value;
        }

        /// <summary>
        /// Shares lightSpaceTransformation and maxShadowDistance with
        /// SetShadowRenderingParameters(), so whichever runs last decides those two values; this
        /// one also sets parabloidDirection.
        /// </summary>
        public void SetShadowMapGenerationParameters(Matrix lightSpaceTransformation, float maxShadowDistance,
           float currentParabloidDirection)
        {
            this.lightSpaceTransformation.CurrentValue = lightSpaceTransformation;
            this.maxShadowDistance.CurrentValue = maxShadowDistance;
            this.parabloidDirection.CurrentValue = currentParabloidDirection;
        }

        /// <summary>
        /// Supplies both forward and backward shadow maps plus depthBias; the two shared parameters
        /// are overwritten here too.
        /// </summary>
        public void SetShadowRenderingParameters(Matrix lightSpaceTransformation, float maxShadowDistance,
            float depthBias, Texture2D forewardShadowMap, Texture2D backwardShadowMap)
        {
            this.lightSpaceTransformation.CurrentValue = lightSpaceTransformation;
            this.maxShadowDistance.CurrentValue = maxShadowDistance;
            this.depthBias.CurrentValue = depthBias;
            this.forewardShadowMap.CurrentValue = forewardShadowMap;
            this.backwardShadowMap.CurrentValue = backwardShadowMap;
        }
        #endregion
    }
}
