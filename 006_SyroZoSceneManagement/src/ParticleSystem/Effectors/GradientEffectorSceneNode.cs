/*
 * Recolors each particle from a color gradient, indexed by its life fraction: age divided by life,
 * clamped to at most 1. The default gradient fades from transparent black to violet at the
 * midpoint and back to transparent black at the end. GetColor walks the stops in order and
 * interpolates between the two that surround the age, so positions must be ascending.
 */
namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using SyroZo.Utilities;


    public class GradientEffectorSceneNode : BaseEffectorSceneNode
    {
        private ColorBlend gradient;

        
        public GradientEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
            this.gradient = new ColorBlend(3);

            this.gradient.Positions[0] = 0;
            this.gradient.Colors[0] = Color.TransparentBlack;

            this.gradient.Positions[1] = .5f;
            this.gradient.Colors[1] = Color.Violet;

            this.gradient.Positions[2] = 1f;
            this.gradient.Colors[2] = Color.TransparentBlack;
        }


        public override void Affect(IParticlePool particlePool)
        {
            float age;

            foreach (PointSpriteParticle particle in particlePool) {
                // An age of 3 with a life of 4 gives 0.75. Any particle past its life maps to 1,
                // the last default stop.
                age = particle.Age / particle.Life;
                if (age > 1) {
                    age = 1;
                }

                particle.Color = this.GetColor(age);
            }
        }


        public ColorBlend Gradient
        {
            get { return this.gradient; }
            set { this.gradient = value; }
        }


        Color GetColor(float age)
        {
            for (int i = 0; i < this.gradient.Positions.Length; i++) {
                if (this.gradient.Positions[i] == age) {
                    return this.gradient.Colors[i];
                }
                else if (this.gradient.Positions[i] > age) {
                    // With stops at 0.5 and 1 and an age of 0.75, chosenPosition is 0.25 / 0.5 =
                    // 0.5, halfway between violet and transparent black.
                    float chosenPosition = (age - this.gradient.Positions[i - 1]) / (this.gradient.Positions[i] - this.gradient.Positions[i - 1]);

                    return Misc.Lerp(this.gradient.Colors[i - 1], this.gradient.Colors[i], chosenPosition);
                }
            }

            // Reached when the age lies beyond the last stop or the gradient has no stops.
            throw new ApplicationException("There is no color for the specified age.");
        }
    }
}
