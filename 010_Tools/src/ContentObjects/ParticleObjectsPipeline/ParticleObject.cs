using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.ParticleSystem;
using SyroZo.SceneManagement.ParticleSystem.Emitters;

namespace Tools.ContentObjects.ParticleObjectsPipeline
{
    /// <summary>
    /// A particle system in a scene manager, built from its definition. Particles live in world
    /// space: moving the system moves its emitters, not the particles already emitted.
    /// </summary>
    public class ParticleObject
    {
        ParticleObjectData particleObjectData;
        ParticleSceneNode sceneNode;
        List<GenericParticleEmitterSceneNode> emitters = new List<GenericParticleEmitterSceneNode>();
        float power = 1f;

        /// <summary>
        /// Builds the system under a scene node of the given name, which is not attached to the
        /// scene yet.
        /// </summary>
        public ParticleObject(ParticleObjectData particleObjectData, SceneManager sceneManager, string name)
        {
            this.particleObjectData = particleObjectData;
            sceneNode = new ParticleSceneNode(this, sceneManager);
            sceneNode.Name = name;

            PointSpriteParticleSceneNode particles = new PointSpriteParticleSceneNode(sceneManager);
            particles.Texture = particleObjectData.Texture;
            particles.BlendingMode = particleObjectData.BlendingMode;
            sceneNode.Children.Add(particles);

            foreach (ParticleEmitterNodeData emitterData in particleObjectData.EmitterNodes)
            {
                GenericParticleEmitterSceneNode emitter = new GenericParticleEmitterSceneNode(sceneManager);
                emitter.EmitterShape = (IParticleEmitterShape)emitterData.EmitterShape;
                emitter.ParticlesPerSecondMin = emitterData.ParticlesPerSecondMin;
                emitter.ParticlesPerSecondMax = emitterData.ParticlesPerSecondMax;
                emitter.LifeTimeMin = emitterData.LifeTimeMin;
                emitter.LifeTimeMax = emitterData.LifeTimeMax;
                emitter.InitialVelocity = emitterData.InitialVelocity;
                emitter.ConeAngleMin = emitterData.ConeAngleMin;
                emitter.ConeAngleMax = emitterData.ConeAngleMax;
                emitters.Add(emitter);
                particles.Emitters.Add(emitter);
            }
            sceneNode.WorldTransformation = Matrix.Identity;
        }

        /// <summary>
        /// Gets the definition the system was built from.
        /// </summary>
        public ParticleObjectData ParticleObjectData
        {
            get { return particleObjectData; }
        }

        /// <summary>
        /// Gets or sets the emission rate relative to the definition: 0 stops emitting, 1 is full.
        /// </summary>
        public float Power
        {
            get { return power; }
            set { power = value; }
        }

        /// <summary>
        /// Gets the node of the system, which places it.
        /// </summary>
        public ParticleSceneNode SceneNode
        {
            get { return sceneNode; }
        }

        /// <summary>
        /// The node of a particle system: places its emitters and advances them by the power.
        /// </summary>
        public class ParticleSceneNode : SceneNode, IAnimated
        {
            ParticleObject owner;
            Matrix worldTransformation;

            internal ParticleSceneNode(ParticleObject owner, SceneManager sceneManager)
                : base(sceneManager)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Gets or sets the world placement of the system.
            /// </summary>
            public Matrix WorldTransformation
            {
                get { return worldTransformation; }
                set
                {
                    worldTransformation = value;
                    for (int i = 0; i < owner.emitters.Count; i++)
                    {
                        owner.emitters[i].WorldTransformation = owner.particleObjectData.EmitterNodes[i].Transformation * value;
                    }
                }
            }

            /// <summary>
            /// Gets whether the node is updated; always true.
            /// </summary>
            public bool UpdateEnabled
            {
                get { return true; }
            }

            /// <summary>
            /// Lets the emitters gather emission time in proportion to the power.
            /// </summary>
            public void Update(float elapsedTime)
            {
                foreach (GenericParticleEmitterSceneNode emitter in owner.emitters)
                {
                    emitter.Update(elapsedTime * owner.power);
                }
            }
        }
    }
}
