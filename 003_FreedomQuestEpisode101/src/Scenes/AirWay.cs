/*
 * Plays an air-way's opening or closing animation by scrubbing it by hand each update, and swaps
 * collision to match. The animation never advances on its own: its time moves forward while open
 * or backward while closed, clamped to 0 and the clip length. Only at those ends does collision
 * change. Fully open, ClosedAirWay is disabled and this object's rigid body joins the physics
 * world; fully closed, the reverse. ToggleOpenClose only flips the target, so it can reverse a
 * half-played animation from where it stands.
 */
using Microsoft.Xna.Framework;

using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.Utilities.Core;

using Tools.ContentObjects.GameObjectsPipeline;

using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.Scenes
{
    class AirWay : SceneGameObject
    {
        private bool isClosed = true;
        /// <summary>
        /// True while ClosedAirWay supplies the collision; it makes each swap happen once per
        /// arrival at an end rather than on every frame.
        /// </summary>
        private bool closeCollisionEnabled = true;

        private GameServices gameServices;
        private AnimationController animationController;

        public AirWay(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            this.gameServices = gameServices;

            animationController = new AnimationController(GraphicalObject.ModelSceneNode.Animations[0]);
            animationController.IsLooping = false;
            // Speed 0 stops the controller advancing by itself; OnUpdate sets ElapsedTimeInSeconds
            // directly every frame.
            animationController.SpeedFactor = 0.0;
            animationController.ElapsedTimeInSeconds = 0;

            foreach (BonePose pose in GraphicalObject.ModelSceneNode.BonePoses)
            {
                pose.CurrentController = animationController; 
            }

            // The air-way starts closed, so its own body stays out of the physics world until it
            // has fully opened.
            gameServices.PhysicsServices.World.RigidBodies.Remove(rigidBody);
        }

        #region Public properties...

        /// <summary>
        /// Must be assigned before the first full opening, because OnUpdate uses it at that point
        /// without a null check.
        /// </summary>
        public SceneGameObject ClosedAirWay { get; set; }

        public bool IsClosed 
        {
            get
            {
                return isClosed;
            }
        }

        #endregion // Public properties...

        public void ToggleOpenClose()
        {
            isClosed = !isClosed;
        }

        #region Overriden methods...

        protected override void OnUpdate(float elapsedTime)
        {
            float totalTime = animationController.ElapsedTimeInSeconds;

            if (isClosed)
            {
                totalTime -= elapsedTime;

                if (totalTime < 0)
                {
                    totalTime = 0;

                    //Add collision dummies...
                    if (!closeCollisionEnabled)
                    {
                        ClosedAirWay.ThisEnabled = true;
                        gameServices.PhysicsServices.World.RigidBodies.Remove(rigidBody);
                        closeCollisionEnabled = true;
                    }
                }
            }
            else
            {
                totalTime += elapsedTime;
                if (totalTime > animationController.DurationInSeconds)
                {
                    totalTime = (float)animationController.DurationInSeconds;

                    if (closeCollisionEnabled)
                    {
                        ClosedAirWay.ThisEnabled = false;
                        gameServices.PhysicsServices.World.RigidBodies.Add(rigidBody);
                        closeCollisionEnabled = false;
                    }
                }
            }

            animationController.ElapsedTimeInSeconds = totalTime;

            base.OnUpdate(elapsedTime);
        }

        #endregion // Overriden methods...
    }
}
