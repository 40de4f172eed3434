/*
 * Opens and closes a door model by setting the position of its first animation directly, rather
 * than letting it play. The constructor attaches one interpolation controller to every bone. While
 * the door is Opening or Closing, each OnUpdate moves the controller's elapsed time forward or
 * back, clamps it at the ends and settles into Opened or Closed. The same update enables the
 * PortalMapDisk item unless the door is fully closed. Scene must be set before the first update,
 * as Scene0007 does when the room is entered.
 */
using FreedomQuest.Common.Entities;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;
using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Scenes;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Items;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.ContentObjects;

namespace FreedomQuest.Episode101.Scenes
{
    internal class Scene0007_SafeDoor : SceneGameObject
    {
        #region Fields (3)

        private GameServices gameServices;
        private AnimationController animationController;
        private DoorState doorState;

        #endregion Fields

        #region Constructors (1)

        public Scene0007_SafeDoor(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            this.gameServices = gameServices;

            // One controller is shared by all bones, so the whole model moves as one animation
            // position.
            animationController = new InterpolationController(this.GraphicalObject.ModelSceneNode.Animations[0], InterpolationMethod.Smooth);
            foreach (BonePose bonePose in this.GraphicalObject.ModelSceneNode.BonePoses)
            {
                bonePose.CurrentController = animationController;
            }

            // The constructor only sets the state; the animation position itself is left as the
            // controller holds it.
            this.DoorState = DoorState.Closed;
        }

        #endregion Constructors

        #region Properties (2)

        public DoorState DoorState
        {
            get { return doorState; }
            set
            {
                // Only Opened jumps the animation to its end. The other states just change the
                // direction that OnUpdate moves in, starting from the current position. For
                // example, switching to Closing at 0.4 s into opening brings the door back to 0
                // after 0.4 s.
                doorState = value;
                if (this.DoorState == DoorState.Opened)
                {
                    animationController.ElapsedTimeInSeconds = animationController.DurationInSeconds;
                    animationController.SpeedFactor = 0d;
                }
            }
        }

        public Scene Scene { get; set; }

        #endregion Properties

        #region Methods (1)

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Time advances at the real frame rate in both directions, so opening and closing each
            // take the animation's full duration.
            float state = animationController.ElapsedTimeInSeconds;

            if (doorState == DoorState.Opening)
            {
                state += elapsedTime;
                if (state >= animationController.DurationInSeconds)
                {
                    state = animationController.DurationInSeconds;
                    doorState = DoorState.Opened;
                    animationController.SpeedFactor = 0d;
                }
            }
            else if (doorState == DoorState.Closing)
            {
                state -= elapsedTime;
                if (state <= 0f)
                {
                    state = 0f;
                    doorState = DoorState.Closed;
                    animationController.SpeedFactor = 0d;
                }
            }

            // Written back every frame, including the Opened and Closed states, so the bones
            // always match the stored position.
            animationController.ElapsedTimeInSeconds = state;
            Item mapDisk = Scene.Items["PortalMapDisk"];
            // The item is enabled while the door is opening, open or closing, and disabled only
            // when fully closed. Nothing happens if the scene has no such item.
            if (mapDisk != null)
            {
                if (doorState == DoorState.Closed)
                {
                    mapDisk.ThisEnabled = false;
                }
                else
                {
                    mapDisk.ThisEnabled = true;
                }
            }
        }

        #endregion Methods
    }
}
