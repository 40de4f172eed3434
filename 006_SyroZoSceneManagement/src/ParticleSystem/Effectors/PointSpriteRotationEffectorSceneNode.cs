#region Using Statements
using SyroZo.Utilities.Core;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SyroZo.SceneManagement.ParticleSystem.Effectors
{
    /// <summary>
    /// A scene node that rotates all point sprite particles.
    /// </summary>
    public class PointSpriteRotationEffectorSceneNode:BaseEffectorSceneNode
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager which this node belongs to.</param>
        public PointSpriteRotationEffectorSceneNode(SceneManager sceneManager)
            : base(sceneManager)
        { } 
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets/Sets the speed of particle rotation.
        /// </summary>
        public float RotationSpeed
        {
            get
            {
                return rotationSpeed;
            }
            set
            {
                this.rotationSpeed = value;
            }
        }
        #endregion



        #region Public Methods
        #region Base Class Overrides

        /// <summary>
        /// Updates the effector.
        /// </summary>
        /// <param name="elapsedTime">Amount of time passed since last call.</param>
        public override void Update(float elapsedTime)
        {
            // The rotation step is per frame: rotationSpeed 1 with 0.016 s elapsed gives about
            // 0.016 rad. Speeds large enough to exceed pi per frame are wrapped down once.
            this.globalRotation = elapsedTime * this.rotationSpeed;
            if (globalRotation > MathHelper.Pi)
                globalRotation -= MathHelper.Pi;

            // Calling the base keeps elapsedTime current for any code that relies on the base
            // field.
            base.Update(elapsedTime);
        }

        public override void Affect(IParticlePool particlePool)
        {
            foreach (PointSpriteParticle particle in particlePool)
            {
                // A negative rotation marks a particle that has not been touched yet, so it is
                // given a random start angle in [0, 2pi) instead of being advanced.
                if (particle.Rotation < 0)
                    particle.Rotation = Randomizer.NextFloat(0, MathHelper.TwoPi);
                else
                    particle.Rotation += this.globalRotation;
            }
        } 
        #endregion
        #endregion
        #region Private Data Members

        /// <summary>
        /// Rotation speed.
        /// </summary>
        private float rotationSpeed = 1f;

        /// <summary>
        /// How much global rotation we will apply in this frame.
        /// </summary>
        private float globalRotation = 0;
        #endregion
    }
}
