#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using System;
#endregion

namespace SyroZo.SceneManagement.EffectManagement
{
    /// <summary>
    /// A base class defining the initial techniques of an effect.
    /// </summary>
    public abstract class BaseEffect:IEffect
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="effect">The effect instance.</param>
        protected BaseEffect(Effect effect, string effectName)
        {
            this.effect = effect;
            this.effectName = effectName;
            // Parameters are gathered before techniques. Both are virtual and run inside the base
            // constructor, before the subclass constructor body.
            this.GetParameters();
            this.GetTechniques();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the wrapped effect instance.
        /// </summary>
        public Effect RawEffect
        {
            get
            {
                return this.effect;
            }
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Wether any parameter has been changed since last commit change was called.
        /// </summary>
        private bool AnyParameterChanged
        {
            get
            {
                // The native commit is skipped when no parameter registered through
                // RegisterParameter has changed.
                foreach (BaseEffectParameter parameter in parameters)
                    if (parameter.HasChanged)
                        return true;

                return false;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Commits changes. You call this function after you set one or more parameters values.
        /// </summary>
        public void CommitChanges()
        {
            if (AnyParameterChanged)
                effect.CommitChanges();
        }

        /// <summary>
        /// Called when effect begins.
        /// </summary>
        public event EventHandler EffectBegun;

        /// <summary>
        /// Raises the event EffectBegun.
        /// </summary>
        private void RaiseEffectBegun()
        {
            if (EffectBegun != null)
                EffectBegun(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called when effect ends.
        /// </summary>
        public event EventHandler EffectEnded;

        /// <summary>
        /// Raises the event EffectEnded.
        /// </summary>
        private void RaiseEffectEnded()
        {
            if (EffectEnded != null)
                EffectEnded(this, EventArgs.Empty);
        }


        /// <summary>
        /// Gets the effect name.
        /// </summary>
        public string Name
        {
            get
            {
                return this.effectName;
            }
        }

        /// <summary>
        /// Sets common parameters for this instance. This is called once for each frame at a specific stage, such
        /// as in the preprocess phase.
        /// </summary>
        public virtual void SetGlobalParameters(IRenderWorkingSet renderSet)
        {
        }

        /// <summary>
        /// Begins this effect.
        /// </summary>
        /// <param name="renderingSet"></param>
        public void Begin(IRenderWorkingSet renderingSet)
        {
            // A repeated Begin is ignored, so the technique stays the one chosen for the first
            // working set until End is called.
            if (isBeginCalled)
                return;

            isBeginCalled = true;
            currentRenderingSet = renderingSet;
            // The technique depends on CurrentRenderPass, so the working set must have set its
            // pass before Begin is called.
            effect.CurrentTechnique = GetTechnique(renderingSet);
            effect.GraphicsDevice.VertexDeclaration = VertexDeclaration;

            effect.Begin();
            EffectPassCollection passes = effect.CurrentTechnique.Passes;
            // Effects must have exactly one pass, since only one pass is begun and ended.
            if (passes.Count != 1)
                throw new ApplicationException("This effect doesn't have one pass: " + effectName);
            pass = passes[0];
            pass.Begin();
            this.OnBeginEffect();

            RaiseEffectBegun();
        }

        /// <summary>
        /// Gets if this effect was currently active.
        /// </summary>
        protected bool IsBeginCalled
        {
            get
            {
                return isBeginCalled;
            }
        }

        /// <summary>
        /// Gets the current working set when this effect was being processed.
        /// </summary>
        protected IRenderWorkingSet CurrentRenderingSet
        {
            get
            {
                return currentRenderingSet;
            }
        }

        /// <summary>
        /// Ends this effect.
        /// </summary>
        public void End()
        {
            // End without a matching Begin does nothing, so it is safe to call more than once.
            if (!isBeginCalled)
                return;

            isBeginCalled = false;

            // The pass and effect are closed in the reverse order from Begin.
            pass.End();
            effect.End();
            this.OnEndEffect();

            RaiseEffectEnded();

            currentRenderingSet = null;
        }

        /// <summary>
        /// Gets the techniques of the effect. This is done once.
        /// </summary>
        protected virtual void GetTechniques()
        {
            // Every effect must define both the RenderScene and GenerateShadowMap techniques.
            this.renderSceneTechnique = effect.Techniques["RenderScene"];
            this.generateShadowTechnique = effect.Techniques["GenerateShadowMap"];
        }

        /// <summary>
        /// Gets the list of effect parameters. This is done once.
        /// </summary>
        protected virtual void GetParameters()
        {
        }

        /// <summary>
        /// Occurs before drawing on behalf of this effect.
        /// </summary>
        protected virtual void OnBeginEffect()
        {
        }

        /// <summary>
        /// Occurs afer drawing on behalf of this effect.
        /// </summary>
        protected virtual void OnEndEffect()
        {
        }

        /// <summary>
        /// Gets the vertex stride of this effect.
        /// </summary>
        public abstract int VertexStride { get; }

        /// <summary>
        /// Gets the vertex declaration.
        /// </summary>
        protected abstract VertexDeclaration VertexDeclaration { get; }

        /// <summary>
        /// Gets the correct technique to use.
        /// </summary>
        /// <param name="renderingSet"></param>
        /// <returns></returns>
        protected virtual EffectTechnique GetTechnique(IRenderWorkingSet renderingSet)
        {
            // CurrentRenderPass must have a value here. BackgroundUI has no case and falls through
            // to the exception.
            switch (renderingSet.CurrentRenderPass.Value)
            {
                case RenderPass.Shadow:
                    return this.generateShadowTechnique;

                case RenderPass.Sky:
                case RenderPass.Solid:
                case RenderPass.Transparent:
                case RenderPass.Particle:
                case RenderPass.Debug:
                case RenderPass.UI:
                    return this.renderSceneTechnique;

                default:
                    throw new ApplicationException("Invalid pass '" + renderingSet.CurrentRenderPass.Value + "'.");
            }
        }

        internal void RegisterParameter(BaseEffectParameter newParameter)
        {
            this.parameters.Add(newParameter);
        } 
        #endregion

        #region Private Data Members
        /// <summary>
        /// The actual effect.
        /// </summary>
        private Effect effect;

        /// <summary>
        /// The name of the XNB file to load this effect from.
        /// </summary>
        private string effectName;

        /// <summary>
        /// The effect pass.
        /// </summary>
        private EffectPass pass;

        /// <summary>
        /// Wether Begin() was called or not.
        /// </summary>
        private bool isBeginCalled = false;

        /// <summary>
        /// The working set which we are currently working with.
        /// </summary>
        private IRenderWorkingSet currentRenderingSet;

        /// <summary>
        /// Technique cache: To render scene.
        /// </summary>
        private EffectTechnique renderSceneTechnique;

        /// <summary>
        /// Technique cache: To render shadow map.
        /// </summary>
        private EffectTechnique generateShadowTechnique;

        /// <summary>
        /// List of handced parameters.
        /// </summary>
        List<BaseEffectParameter> parameters = new List<BaseEffectParameter>();
        #endregion
    }
}
