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
        /// <summary>
        /// Gets or sets the placement of the emitter within the particle system.
        /// </summary>
        public Matrix Transformation { get; set; } = Matrix.Identity;

        /// <summary>
        /// Gets or sets the shape particles start from: a point, line, plane or sphere shape.
        /// </summary>
        [XmlElement("PointShape", typeof(PointEmitterShape)), XmlElement("LineShape", typeof(LineEmitterShape)),
         XmlElement("PlaneShape", typeof(PlaneEmitterShape)), XmlElement("SphereShape", typeof(SphereEmitterShape))]
        public object EmitterShape { get; set; } = new PointEmitterShape();

        /// <summary>
        /// Gets or sets the lowest number of particles emitted per second at full power.
        /// </summary>
        public int ParticlesPerSecondMin { get; set; } = 1;

        /// <summary>
        /// Gets or sets the highest number of particles emitted per second at full power.
        /// </summary>
        public int ParticlesPerSecondMax { get; set; } = 5;

        /// <summary>
        /// Gets or sets the shortest particle life, in seconds.
        /// </summary>
        public float LifeTimeMin { get; set; } = 1f;

        /// <summary>
        /// Gets or sets the longest particle life, in seconds.
        /// </summary>
        public float LifeTimeMax { get; set; } = 2f;

        /// <summary>
        /// Gets or sets the start velocity; its direction is the axis of the emission cone.
        /// </summary>
        public Vector3 InitialVelocity { get; set; } = Vector3.Up;

        /// <summary>
        /// Gets or sets the smallest angle from the cone axis, in degrees.
        /// </summary>
        public float ConeAngleMin { get; set; }

        /// <summary>
        /// Gets or sets the largest angle from the cone axis, in degrees.
        /// </summary>
        public float ConeAngleMax { get; set; } = 30f;
    }
}
