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
    /// A scene node that provides a base for other effector classes.
    /// </summary>
    public abstract class BaseEffectorSceneNode:SceneNode, IParticleEffector
    {
        #region Constructor
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="sceneManager">The scene manager which this node belongs to.</param>
        public BaseEffectorSceneNode(SceneManager sceneManager)
        : base(sceneManager)
        {}
        #endregion

        #region Public Properties
        #region IPositioned3D Members

        
        /// <summary>
        /// Represents the world transformation of this object.
        /// </summary>
        public Matrix WorldTransformation
        {
            get
            {
                return this.worldTransformation;
            }
            set
            {
                this.worldTransformation = value;
            } 
        } 
        #endregion

      

        /// <summary>
        /// Wether this particle effector will be updated or not.
        /// </summary>
        public bool UpdateEnabled
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Public Methods
        #region IAnimated Members
       

        /// <summary>
        /// Updates the effector.
        /// </summary>
        /// <param name="elapsedTime">Amount of time passed since last call.</param>
        public virtual void Update(float elapsedTime)
        {
            // The frame time is stored here, because Affect receives no time argument and
            // subclasses read this field instead.
            this.elapsedTime = elapsedTime;
        }
        #endregion

        #region IParticleEffector Members

        /// <summary>
        /// Affects the particles of the pool.
        /// </summary>
        /// <param name="particlePool">The particle pool that has the particle data.</param>
        public abstract void Affect(IParticlePool particlePool); 
        #endregion
        #endregion
        #region Private Data Members
        /// <summary>
        /// The effect of the current frame.
        /// </summary>
        protected float elapsedTime;

        /// <summary>
        /// The world transformation.
        /// </summary>
        private Matrix worldTransformation = Matrix.Identity;
        #endregion
    }
}
