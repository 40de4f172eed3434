using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.ParticleSystem.Emitters;

namespace Tools.ContentObjects.ParticleObjectsPipeline
{
    /// <summary>
    /// An emitter of a particle system: its shape, placement, rate, particle life and velocity.
    /// </summary>
    public class ParticleEmitterNodeData
    {
        private Matrix transformation = Matrix.Identity;
        private object emitterShape = new PointEmitterShape();
        private int particlesPerSecondMin = 1;
        private int particlesPerSecondMax = 5;
        private float lifeTimeMin = 1f;
        private float lifeTimeMax = 2f;
        private Vector3 initialVelocity = Vector3.Up;
        private float coneAngleMax = 30f;

        /// <summary>
        /// Gets or sets the placement of the emitter within the particle system.
        /// </summary>
        public Matrix Transformation
        {
            get { return this.transformation; }
            set { this.transformation = value; }
        }

        /// <summary>
        /// Gets or sets the shape particles start from: a point, line, plane or sphere shape.
        /// </summary>
        [XmlElement("PointShape", typeof(PointEmitterShape)), XmlElement("LineShape", typeof(LineEmitterShape)),
         XmlElement("PlaneShape", typeof(PlaneEmitterShape)), XmlElement("SphereShape", typeof(SphereEmitterShape))]
        public object EmitterShape
        {
            get { return this.emitterShape; }
            set { this.emitterShape = value; }
        }

        /// <summary>
        /// Gets or sets the lowest number of particles emitted per second at full power.
        /// </summary>
        public int ParticlesPerSecondMin
        {
            get { return this.particlesPerSecondMin; }
            set { this.particlesPerSecondMin = value; }
        }

        /// <summary>
        /// Gets or sets the highest number of particles emitted per second at full power.
        /// </summary>
        public int ParticlesPerSecondMax
        {
            get { return this.particlesPerSecondMax; }
            set { this.particlesPerSecondMax = value; }
        }

        /// <summary>
        /// Gets or sets the shortest particle life, in seconds.
        /// </summary>
        public float LifeTimeMin
        {
            get { return this.lifeTimeMin; }
            set { this.lifeTimeMin = value; }
        }

        /// <summary>
        /// Gets or sets the longest particle life, in seconds.
        /// </summary>
        public float LifeTimeMax
        {
            get { return this.lifeTimeMax; }
            set { this.lifeTimeMax = value; }
        }

        /// <summary>
        /// Gets or sets the start velocity; its direction is the axis of the emission cone.
        /// </summary>
        public Vector3 InitialVelocity
        {
            get { return this.initialVelocity; }
            set { this.initialVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the smallest angle from the cone axis, in degrees.
        /// </summary>
        public float ConeAngleMin { get; set; }

        /// <summary>
        /// Gets or sets the largest angle from the cone axis, in degrees.
        /// </summary>
        public float ConeAngleMax
        {
            get { return this.coneAngleMax; }
            set { this.coneAngleMax = value; }
        }
    }
}
