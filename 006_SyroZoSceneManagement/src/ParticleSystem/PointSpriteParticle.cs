/*
 * Particle with colour, size and rotation for point sprites, advanced by explicit Euler steps.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem
{
    internal class PointSpriteParticle : BaseParticle
    {
        public Color Color = Color.White;

        public float Size = 1.0f;

        public float Rotation = -MathHelper.TwoPi;

        internal void Update(float elapsedTime)
        {
            Position.X += Velocity.X * elapsedTime;
            Position.Y += Velocity.Y * elapsedTime;
            Position.Z += Velocity.Z * elapsedTime;

            //Age the particle.
            Age += elapsedTime;
            // Age reaching Life marks it dead, e.g. with Life 2 it dies on the step where Age
            // reaches 2.0 or more.
            if (Age >= Life)
            {
                IsDead = true;
            }
        }
    }
}
