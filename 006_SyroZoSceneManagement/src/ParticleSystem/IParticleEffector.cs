/*
 * Acts on the particles of a given pool.
 */
namespace SyroZo.SceneManagement.ParticleSystem
{
    public interface IParticleEffector
    {
        void Affect(IParticlePool particlePool);
    }
}
