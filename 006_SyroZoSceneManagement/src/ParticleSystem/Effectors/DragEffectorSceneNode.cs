/*
 * Slows every particle in a pool each frame by dividing its velocity by one plus elapsed time
 * times a non-negative power.
 */
namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using Microsoft.Xna.Framework;


    public class DragEffectorSceneNode : BaseEffectorSceneNode
    {
        float power = 1f;
        
        
        public DragEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager) { }


        public override void Affect(IParticlePool particlePool)
        {
            foreach (BaseParticle particle in particlePool) {
                // With power 1 and elapsedTime 0.5, velocity is divided by 1.5. Power 0 leaves
                // velocity unchanged.
                particle.Velocity /= 1 + (elapsedTime * this.power);
            }
        }


        public float Power
        {
            get { return this.power; }
            set
            {
                // Negative power is clamped to 0, which keeps the divisor at least 1 for
                // non-negative elapsed time.
                if (value < 0f) {
                    value = 0f;
                }

                this.power = value;
            }
        }
    }
}
