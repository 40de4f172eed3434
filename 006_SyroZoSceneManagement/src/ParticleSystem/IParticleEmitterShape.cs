using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem
{
    /// <summary>
    /// Gives positions in the emitter's local space where particles start.
    /// </summary>
    public interface IParticleEmitterShape
    {
        /// <summary>
        /// Emits an update point based on the shape of the emitter
        /// </summary>
        Vector3 GetAnEmitPoint();
    }
}
