/*
 * Scene object for a cart whose model animation advances only while it is being pushed. It does
 * this by switching the speed factor of the animation controller found on the model's bones.
 */
namespace FreedomQuest.Episode101.Scenes
{
    using FreedomQuest.Common.Services;
    using FreedomQuest.Common.Control;
    using FreedomQuest.Common.Entities;
    using SyroZo.ContentObjects.AnimationPipeline;
    using SyroZo.SceneManagement;
    using SyroZo.Utilities.Core;
    using Microsoft.Xna.Framework;

    using Tools.ContentObjects.GameObjectsPipeline;

    /// <summary>
    /// Represents a cart.
    /// </summary>
    internal class Wagon : SceneGameObject
    {
        #region Data Members

        private AnimationController animationController;
        private bool isBeingPushed;

        #endregion

        #region Constructors

        public Wagon(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            // If several bone poses have a controller, the last one found is the one kept.
            foreach (BonePose bonePose in this.GraphicalObject.ModelSceneNode.BonePoses)
            {
                if (bonePose.CurrentController != null)
                {
                    this.animationController = bonePose.CurrentController as AnimationController;
                }
            }

            // Sets the speed factor to 0 from the start, so the animation stays still until
            // something pushes the wagon.
            this.IsBeingPushed = false;
        }

        #endregion

        #region Public Properties

        public bool IsBeingPushed
        {
            get { return this.isBeingPushed; }
            set
            {
                this.isBeingPushed = value;

                if (isBeingPushed)
                {
                    this.animationController.SpeedFactor = 1;
                }
                else
                {
                    this.animationController.SpeedFactor = 0;
                }
            }
        }

        #endregion
    }
}
