/*
 * Adds new particles to a given pool.
 */
namespace SyroZo.SceneManagement.ParticleSystem
{
    public interface IParticleEmitter
    {
        void Emit(IParticlePool particlePool);
    }
}
