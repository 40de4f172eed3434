/*
 * Pulls particles toward this node's world position with an acceleration proportional to their
 * distance, scaled by Power, optionally only in the horizontal XZ plane. Update must run before
 * Affect, since Affect uses the position cached there.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    public class GoalEffectorSceneNode : BaseEffectorSceneNode
    {
        private Vector3 position;
        private bool isAxisGoal = false;
        private float power = 1.0f;

        #region Constructor / Destructor

        public GoalEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        { }

        #endregion

        #region Fields

        public float Power
        {
            get { return power; }
            set { power = value; }
        }

        public bool IsAxisGoal
        {
            get { return isAxisGoal; }
            set { isAxisGoal = value; }
        }

        #endregion

        public override void Update(float elapsedTime)
        {
            position = WorldTransformation.Translation;

            base.Update(elapsedTime);
        }

        public override void Affect(IParticlePool particlePool)
        {
            float weight = 1.0f;

            foreach (BaseParticle particle in particlePool)
            {
                // Goal at (10,5,0), particle at the origin, power 2: acceleration is (20,10,0);
                // with IsAxisGoal it becomes (20,0,0).
                Vector3 acceleration = GetForce(particle.Position) * power / weight;

                if (isAxisGoal)
                {
                    acceleration.Y = 0;
                }

                // elapsedTime is not declared in this class and resolves to a member inherited
                // from BaseEffectorSceneNode.
                particle.Velocity += acceleration * elapsedTime;
            }
        }

        private Vector3 GetForce(Vector3 particlePosition)
        {
            return position - particlePosition;
        }
    }
}
