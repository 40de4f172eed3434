/*
 * Scene node that spawns particles into a pool at a randomly varying rate. Update() stores the
 * frame time and adds it to an accumulator that Emit() turns into a particle count and then
 * resets. Each new particle starts at a point of the emitter shape in world space, moves at
 * initialVelocity's speed in a direction bounded by the cone angles, and lives for a time between
 * the lifetime bounds.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.ParticleSystem.Emitters
{
    public class GenericParticleEmitterSceneNode : SceneNode, IParticleEmitter
    {
        #region Fields

        /// <summary>
        /// These three form a running emission-rate estimate that Emit() refreshes about once a
        /// second.
        /// </summary>
        int numParticlesEmitted;
        float averageTime;
        float averageNumEmittedParticles;
        
        readonly Random randomGenerator = new Random();

        /// <summary>
        /// Will init in initalizing.
        /// </summary>
        IParticleEmitterShape emitterShape;

        Matrix worldTransformation = Matrix.Identity;
        #region Emit Rate
        int particlesPerSecondMin = 1;
        int particlesPerSecondMax = 5;
        #endregion
        #region LifeTime
        float lifeTimeMin = 1.0f;
        float lifeTimeMax = 2.0f;
        #endregion
        #region Velocity
        Vector3 initialVelocity = new Vector3(0,1,0);
        /// <summary>
        /// Cone angles are stored in radians but read and written in degrees through the
        /// properties.
        /// </summary>
        float coneAngleMin;
        float coneAngleMax = MathHelper.Pi / 6.0f;
        #endregion
        #endregion

        #region Properties

        public IParticleEmitterShape EmitterShape
        {
            get { return emitterShape; }
            set { emitterShape = value; }
        }

        public Matrix WorldTransformation
        {
            get { return worldTransformation; }
            set { worldTransformation = value; }
        }

        public int ParticlesPerSecondMin
        {
            get { return particlesPerSecondMin; }
            // The min and max setters clamp negatives to 0 and push the other bound so min never
            // exceeds max, e.g. setting Min to 8 while Max is 5 raises Max to 8.
            set
            {
                if (value < 0) value = 0;
                particlesPerSecondMin = value;
                if (particlesPerSecondMax < particlesPerSecondMin)
                    particlesPerSecondMax = particlesPerSecondMin;
            }
        }

        public int ParticlesPerSecondMax
        {
            get { return particlesPerSecondMax; }
            set
            {
                if (value < 0) value = 0;
                particlesPerSecondMax = value;
                if (particlesPerSecondMin > particlesPerSecondMax)
                    particlesPerSecondMin = particlesPerSecondMax;
            }
        }

        public float LifeTimeMin
        {
            get { return lifeTimeMin; }
            set
            {
                if (value < 0) value = 0;
                lifeTimeMin = value;
                if (lifeTimeMax < lifeTimeMin)
                    lifeTimeMax = lifeTimeMin;
            }
        }

        public float LifeTimeMax
        {
            get { return lifeTimeMax; }
            set
            {
                if (value < 0) value = 0;
                lifeTimeMax = value;
                if (lifeTimeMin > lifeTimeMax)
                    lifeTimeMin = lifeTimeMax;
            }
        }

        public Vector3 InitialVelocity
        {
            get { return initialVelocity; }
            set { this.initialVelocity = value; }
        }

        public float ConeAngleMin
        {
            get { return Misc.RadianToDegree(coneAngleMin); }
            set
            {
                // Clamped to 0–180 degrees before conversion; setting Min to 45 while Max is 30
                // raises Max to 45.
                if (value < 0)
                    value = 0;
                if (value > 180) value = 180;
                coneAngleMin = Misc.DegreeToRadian(value);
                if (coneAngleMax < coneAngleMin)
                    coneAngleMax = coneAngleMin;
            }
        }

        public float ConeAngleMax
        {
            get { return Misc.RadianToDegree(coneAngleMax); }
            set
            {
                if (value < 0) value = 0;
                if (value > 180) value = 180;

                coneAngleMax = Misc.DegreeToRadian(value);
                if (coneAngleMin > coneAngleMax)
                    coneAngleMin = coneAngleMax;
            }
        }

        public bool UpdateEnabled
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Initalize

        public GenericParticleEmitterSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            emitterShape = new PointEmitterShape();
        }

        #endregion

        #region Particle Emitter Implementation
        /// <summary>
        /// time accumulates seconds since the last emission; elapsedTime is the latest frame
        /// length, used to cap the count and to spread spawn positions.
        /// </summary>
        float time;
        float elapsedTime;
        public void Update(float elapsedTime)
        {
            this.elapsedTime = elapsedTime;
            time += elapsedTime;
        }

        public void Emit(IParticlePool particlePool)
        {
            if (this.emitterShape == null)
                return;
            // Random.Next excludes its upper bound, so one is added to let the max be picked.
            // A rate of 0 gives an infinite interval, so no particles come out.
            int particlesPerSecond = randomGenerator.Next(particlesPerSecondMin, particlesPerSecondMax + 1);
            float emitInterval = 1.0f / particlesPerSecond;
            if (time > emitInterval)
            {
                // Example: a rolled rate of 4 gives an interval of 0.25 s; with 0.6 s accumulated,
                // Round(2.4) gives 2, but with max 5 and a 0.016 s frame the cap Ceiling(0.08) = 1
                // allows one particle.
                Int32 numberOfParticles = (int)Math.Round(time / emitInterval);

                if (numberOfParticles > Math.Ceiling(particlesPerSecondMax * elapsedTime))
                {
                    numberOfParticles = (int)Math.Ceiling((particlesPerSecondMax * elapsedTime));
                }
                // The accumulator is reset rather than reduced, so any leftover time, and any cut
                // off by the cap, is discarded.
                time = 0.0f;

                for (Int32 ii = 0; ii < numberOfParticles; ++ii)
                {
                    Vector3 position;
                    Vector3 velocity;
                    float life;
                    CreateANewParticle(out position, out velocity, out life);
                    particlePool.AddParticle(position, velocity, life);
                }

                numParticlesEmitted += numberOfParticles;
            }
            // Once more than a second has passed, the average becomes particles per second over
            // that window, and both counters start again.
            averageTime += elapsedTime;
            if (averageTime > 1.0f)
            {
                averageNumEmittedParticles = numParticlesEmitted / averageTime;
                numParticlesEmitted = 0;
                averageTime = 0.0f;
            }
        }

        void CreateANewParticle(out Vector3 position, out Vector3 velocity, out float life)
        {
            // Emit points are in the shape's local space and moved into the world by the node's
            // transformation.
            position = Vector3.Transform(emitterShape.GetAnEmitPoint(), worldTransformation);
            // A zero or near-zero initialVelocity gives motionless particles and no position
            // offset.
            if (initialVelocity.LengthSquared() > float.Epsilon)
            {
                velocity = SyroZo.Utilities.Randomizer.RandomUnitVector3(initialVelocity, coneAngleMin, coneAngleMax) * initialVelocity.Length();

                // TransformNormal applies rotation and scale but no translation, so the velocity
                // turns with the emitter without being shifted.
                velocity = Vector3.TransformNormal(velocity, worldTransformation);

                // Moves each particle a random part of one frame along its path, so particles
                // spawned in the same frame are not stacked on one point.
                position += Randomizer.NextFloat(0.0f, elapsedTime) * velocity;
            }
            else
            {
                velocity = Vector3.Zero;
            }
            life = Randomizer.NextFloat(lifeTimeMin, lifeTimeMax);
        }
        #endregion
    }
}
