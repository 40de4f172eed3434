/*
 * Applies noise-driven forces to particles. Each Update advances the noise generator's phase
 * equally on all three axes by elapsed time times phaseAnimationSpeed. Affect adds to each
 * particle's velocity the noise sample at its position, scaled per axis by noiseAxisCoefficient
 * and by elapsed time. With no Noise generator assigned, both methods return at once.
 */
namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    using Microsoft.Xna.Framework;
    using SyroZo.Utilities.NoiseGeneration;


    public class TurbulenceEffectorSceneNode : BaseEffectorSceneNode
    {
        IAdvancedNoiseGenerator noise;
        Vector3 noiseAxisCoefficient = new Vector3(1f, 1f, 1f);
        float phaseAnimationSpeed = 1f;


        public TurbulenceEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager) { }


        public override void Update(float elapsedTime)
        {
            // Returning here also skips base.Update, so the base per-frame work does not run while
            // Noise is null.
            if (this.noise == null) {
                return;
            }

            float noisePhase = elapsedTime * this.phaseAnimationSpeed;

            // With a speed of 2 and 0.05 s elapsed, the phase moves by 0.1 on each of X, Y and Z.
            this.noise.Phase += new Vector3(noisePhase, noisePhase, noisePhase);

            base.Update(elapsedTime);
        }


        public override void Affect(IParticlePool particlePool)
        {
            if (this.noise == null) {
                return;
            }

            Vector3 force;
            float mess = 1;



            foreach (BaseParticle particle in particlePool) {
                force = this.GetForce(particle.Position);

                mess = 1f;

                particle.Velocity += (force / mess) * this.elapsedTime;
            }
        }


        Vector3 GetForce(Vector3 particlePosition)
        {
            Vector3 force = new Vector3();
            // Component-wise product, so a coefficient of (1, 0, 1) removes the vertical part of
            // the turbulence.
            force = this.noise.GetSample(particlePosition) * this.noiseAxisCoefficient;

            return force;
        }


        public IAdvancedNoiseGenerator Noise
        {
            get { return this.noise; }
            set { this.noise = value; }
        }

        public Vector3 NoiseAxisCoefficient
        {
            get { return this.noiseAxisCoefficient; }
            set { this.noiseAxisCoefficient = value; }
        }

        public float PhaseAnimationSpeed
        {
            get { return this.phaseAnimationSpeed; }
            set { this.phaseAnimationSpeed = value; }
        }
    }
}
