/*
 * Sets each particle's size from a SizeBlend sampled at its life fraction, which is age over life
 * clamped to at most 1. The default blend grows from 0 to full size 1 at mid-life and shrinks back
 * to 0 at the end.
 */
namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using Microsoft.Xna.Framework;


    public class SizeEffectorSceneNode : BaseEffectorSceneNode
    {
        SizeBlend sizeGradient;

        
        public SizeEffectorSceneNode(SceneManager sceneManager) : base(sceneManager)
        {
            this.sizeGradient = new SizeBlend(3);

            this.sizeGradient.Positions[0] = 0;
            this.sizeGradient.Sizes[0] = 0;

            this.sizeGradient.Positions[1] = 0.5f;
            this.sizeGradient.Sizes[1] = 1;

            this.sizeGradient.Positions[2] = 1;
            this.sizeGradient.Sizes[2] = 0;
        }


        public override void Affect(IParticlePool particlePool)
        {
            float age;

            foreach (PointSpriteParticle particle in particlePool) {
                age = particle.Age / particle.Life;
                if (age > 1) {
                    age = 1;
                }

                // At life fraction 0.25, the default blend gives 0.5, halfway between sizes 0 and
                // 1. GetSizeAt throws if the fraction lies past the last position.
                particle.Size = this.sizeGradient.GetSizeAt(age);
            }
        }


        public SizeBlend SizeGradient
        {
            get { return this.sizeGradient; }
            set { this.sizeGradient = value; }
        }
    }
}
