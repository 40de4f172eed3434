/*
 * Pushes every particle in a pool along a constant force, (0, -1, 0) by default.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    public class ForceEffectorSceneNode : BaseEffectorSceneNode
    {
        public ForceEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        {
        }

        Vector3 forceVector = new Vector3(0f, -1f, 0f);
        public Vector3 ForceVector
        {
            get { return forceVector; }
            set { forceVector = value; }
        }

        public override void Affect(IParticlePool particlePool)
        {
            // With unit mass the acceleration equals the force; elapsedTime comes from the base
            // class, so 0.5 seconds lowers the Y velocity by 0.5.
            float mass = 1f;
            Vector3 acceleration = forceVector / mass;

            foreach(BaseParticle particle in particlePool)
                particle.Velocity += acceleration * elapsedTime;
        }
    }
}
