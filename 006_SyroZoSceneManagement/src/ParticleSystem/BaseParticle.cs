using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem
{
    /// <summary>
    /// A particle for particle pools. Can be overridden for better effects etc.
    /// </summary>
    public class BaseParticle
    {
        /// <summary>
        /// Position of particle.
        /// </summary>
        public Vector3 Position;

        /// <summary>
        /// Velocity of particle.
        /// </summary>
        public Vector3 Velocity;

        /// <summary>
        /// How long it will last.
        /// </summary>
        public float Life;

        /// <summary>
        /// How old it is.
        /// </summary>
        public float Age;

        /// <summary>
        /// Set once Age reaches Life; the pool that owns the particle decides when to reuse or drop
        /// it.
        /// </summary>
        public bool IsDead;
        #region Initalize
        #endregion
    }
}
