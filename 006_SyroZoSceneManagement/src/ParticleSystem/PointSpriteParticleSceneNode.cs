#region Using Statements
using SyroZo.Utilities.Core;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.SceneManagement.ParticleSystem.Emitters;
using SyroZo.SceneManagement.ParticleSystem.Effectors;
#endregion

namespace SyroZo.SceneManagement.ParticleSystem
{
    /// <summary>
    /// An scene node to generate and render point sprites. 
    /// </summary>
    public class PointSpriteParticleSceneNode:SceneNode, IRenderable, IAnimated
    {
        #region Constants

        /// <summary>
        /// The effect name of the particle system.
        /// </summary>
        private const string effectName = "PointSpriteParticle";

        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager which this node belongs to.</param>
        public PointSpriteParticleSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            // The pool is created with a fixed size of 1000.
            this.particlePool = new PointSpriteParticlePool(1000);
        } 
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the emitters defined.
        /// </summary>
        public IList<IParticleEmitter> Emitters
        {
            get
            {
                return this.emitters;
            }
        }

        /// <summary>
        /// Gets the effectors defined.
        /// </summary>
        public IList<IParticleEffector> Effectors
        {
            get
            {
                return this.effectors;
            }
        }

        /// <summary>
        /// Gets/Sets the texture to be used in rendering this particle system.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                return texture;
            }
            set
            {
                texture = value;
            }
        }

        /// <summary>
        /// Gets/Sets the type of transparency to be used in rasterizer stage.
        /// </summary>
        public ParticleBlendingType BlendingMode
        {
            get
            {
                return this.blendingMode;
            }
            set
            {
                blendingMode = value;
            }
        }

        /// <summary>
        /// Gets/Sets the world transformation to be applied when rendering particles.
        /// </summary>
        public Matrix WorldTransformation
        {
            get
            {
                return worldTransformation;
            }
            set
            {
                worldTransformation = value;
            }
        }

        /// <summary>
        /// Gets the bounding volume of all alive particles.
        /// </summary>
        public override IBoundingVolume BoundingVolume
        {
            get
            {
                return particlePool.BoundingVolume;
            }
        }

        /// <summary>
        /// Wether this object will be updated or not.
        /// </summary>
        public bool UpdateEnabled
        {
            get
            {
                return true;
            }
        } 
        #endregion

        #region Public Methods

        /// <summary>
        /// Updates the particles and their data.
        /// </summary>
        /// <param name="elapsedTime">Amount of time passed since last call.</param>
        public void Update(float elapsedTime)
        {
            // Emitters run first so that particles born this frame are also touched by the
            // effectors before the pool advances time.
            for (int i = 0; i < this.emitters.Count; i++)
            {
                emitters[i].Emit(this.particlePool);
            }

            for (int i = 0; i < this.effectors.Count; i++)
            {
                this.effectors[i].Affect(this.particlePool);
            }

            particlePool.Update(elapsedTime);
        }

        /// <summary>
        /// Wether this object will render itself or not.
        /// </summary>
        public bool RenderEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Registers the render request to the working set.
        /// </summary>
        /// <param name="renderingSet">The working set to be registered.</param>
        public void RegisterForRendering(IRenderWorkingSet renderingSet)
        {
            // The render request is built once and reused every frame, so registering allocates
            // nothing.
            if (renderRequest == null)
                renderRequest = new RenderInstance(this, RenderPass.Particle, PointSpriteParticleSceneNode.effectName, null);

            renderingSet.RegisterForRendering(renderRequest);
        }

        /// <summary>
        /// Renders a portion of this object in the given working set.
        /// </summary>
        /// <param name="renderingSet">The working set to render this object into.</param>
        /// <returns>Number of polygons rendered.</returns>
        public int Render(IRenderWorkingSet renderingSet)
        {
            // The working set must have the PointSpriteParticle effect active. Any other effect
            // throws.
            PointSpriteParticleEffect effect = renderingSet.CurrentEffect as PointSpriteParticleEffect;
            if (effect == null)
                throw new ApplicationException("SkinnedMesh expects an instance of SkinnedMeshEffect as current effect.");

            // The world, view and projection matrices are combined on the CPU in the row-vector
            // order XNA uses.
            effect.SetWorldViewProjectionMatrix(this.worldTransformation * renderingSet.Camera.ViewMatrix * renderingSet.Camera.ProjectionMatrix);
            effect.SetParticleTexture(this.texture);
            effect.SetRenderStates(this.blendingMode);
            effect.CommitChanges();

            // Every active particle is drawn as a single point, so the returned count equals the
            // number of points drawn.
            renderingSet.RenderServices.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, particlePool.ParticleVertices,
                0, this.particlePool.NumberOfActiveParticles);

            return this.particlePool.NumberOfActiveParticles;
        }
        #endregion

        #region Private Data Members

        /// <summary>
        /// The particle pool used.
        /// </summary>
        private PointSpriteParticlePool particlePool;

        /// <summary>
        /// The texture.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// The emitters.
        /// </summary>
        private List<IParticleEmitter> emitters = new List<IParticleEmitter>();

        /// <summary>
        /// The effectors.
        /// </summary>
        private List<IParticleEffector> effectors = new List<IParticleEffector>();

        /// <summary>
        /// The way of transparency.
        /// </summary>
        private ParticleBlendingType blendingMode = ParticleBlendingType.Additive;

        /// <summary>
        /// The world transformation.
        /// </summary>
        private Matrix worldTransformation = Matrix.Identity;

        /// <summary>
        /// The cached render request.
        /// </summary>
        private RenderInstance renderRequest;
        #endregion
    }
}
