/*
 * Names three ways of blending particles: normal, additive and subtractive.
 */
namespace SyroZo.SceneManagement.ParticleSystem
{
    public enum ParticleBlendingType
    {
        Normal,
        Additive,
        Subtractive
    }
}
