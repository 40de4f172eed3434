/*
 * Drives a door's model animation by hand from a DoorState. OnUpdate moves the animation time
 * forward while Opening and back while Closing, settles into Opened or Closed at the ends, and
 * keeps the door's rigid body in the physics world except when Opened. A positional sound starts
 * near the beginning of each movement, through a small emitter whose position follows the world
 * transformation. The state is saved as an integer attribute and restored on load, where Opened
 * snaps the animation to its end.
 */
using System;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using SyroZo.ContentObjects.AnimationPipeline;
using Tools.ContentObjects.GameObjectsPipeline;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using SyroZo.Audio;

namespace FreedomQuest.Episode101.Scenes
{
    class PortalDoor : SceneGameObject
    {
        #region private Constants
        /// <summary>
        /// Attribute key shared by GetSaveData and LoadFromSavedData.
        /// </summary>
        private const string doorStateName = "DoorState";
        #endregion

        #region Fields
        private GameServices gameServices;
        private AnimationController animationController;
        private DoorState doorState;
        private AudioEmitter audioEmitter = new AudioEmitter();
        /// <summary>
        /// The cue playing now, or null; PlaySound starts no new cue while this one is still
        /// active.
        /// </summary>
        private Cue currentSound;
        #endregion

        #region // Overridden public properties
        public override Matrix WorldTransformation
        {
	        get { return base.WorldTransformation; }
	        set 
            { 
                base.WorldTransformation = value;
                // Keeps the sound emitter at the door so cues are positioned with it.
                audioEmitter.Position = value.Translation;
            }
        }
        #endregion

        #region Public properties
        public DoorState DoorState
        {
            get { return doorState; }
            set
            {
                doorState = value;
                // Only Opened snaps the animation to its last frame. OnUpdate advances Opening and
                // Closing, and Closed leaves the animation time where it is.
                if (DoorState == DoorState.Opened)
                {
                    animationController.ElapsedTimeInSeconds = animationController.DurationInSeconds;
                    animationController.SpeedFactor = 0;
                }
            }
        }
        #endregion

        #region Constructors
        public PortalDoor(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            this.gameServices = gameServices;
            // Plays the model's first animation; every bone pose is bound to this one controller,
            // so setting its elapsed time poses the whole door.
            animationController = new InterpolationController(this.GraphicalObject.ModelSceneNode.Animations[0], InterpolationMethod.FromAnimation);

            foreach (BonePose t in this.GraphicalObject.ModelSceneNode.BonePoses)
                t.CurrentController = animationController;

            // Goes through the property setter, starting the door as closed.
            DoorState = DoorState.Closed;
        }
        #endregion // Constructors

        #region // Overridden public methods

        public override SaveDataNode GetSaveData()
        {
            SaveDataNode saveDataNode = base.GetSaveData();

            // Stored as the enum's integer value in text form; LoadFromSavedData reads it back
            // with Int32.Parse.
            saveDataNode.Attributes[doorStateName] = ((int)doorState).ToString();
            return saveDataNode;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            // Uses the property setter, so a saved Opened door is shown fully open at once; the
            // attribute written by GetSaveData must be present.
            DoorState = (DoorState)Int32.Parse(saveData.Attributes[doorStateName]);
        }
        #endregion // Overridden public methods

        #region // Overridden protected methods

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // The animation time is advanced here, not by the controller. Example: with a duration
            // of 2 s, a time of 1.95 s and a 0.1 s frame while Opening, the sum is 2.05, which is
            // clamped to 2, and the state becomes Opened.
            float elapsedTimeInSeconds = animationController.ElapsedTimeInSeconds;

            if (doorState == DoorState.Opening)
            {
                elapsedTimeInSeconds += elapsedTime;
                if (elapsedTimeInSeconds >= animationController.DurationInSeconds)
                {
                    elapsedTimeInSeconds = animationController.DurationInSeconds;
                    doorState = DoorState.Opened;
                    animationController.SpeedFactor = 0;
                }
            }
            else
                if (doorState == DoorState.Closing)
                {
                    // Closing runs the animation backward, clamping at 0 and ending in Closed.
                    elapsedTimeInSeconds -= elapsedTime;
                    if (elapsedTimeInSeconds <= 0)
                    {
                        elapsedTimeInSeconds = 0;
                        doorState = DoorState.Closed;
                        animationController.SpeedFactor = 0;
                    }
                }

            animationController.ElapsedTimeInSeconds = elapsedTimeInSeconds;

            // An open door has no collision. In every other state the body is added back only if
            // it is missing, so it is not added twice.
            if (doorState == DoorState.Opened)
                gameServices.PhysicsServices.World.RigidBodies.Remove(rigidBody);
            else
            {
                if (!gameServices.PhysicsServices.World.RigidBodies.Contains(rigidBody))
                    gameServices.PhysicsServices.World.RigidBodies.Add(rigidBody);
            }

            PlaySound();
        }

        private void PlaySound()
        {
            // Drops the reference once the cue has finished or been disposed, so a new cue can
            // start.
            if (currentSound != null)
            {
                if (currentSound.IsDisposed || currentSound.IsStopped)
                    currentSound = null;
            }
            
            if (currentSound != null)
                return;

            if (doorState == DoorState.Opening)
            {
                // The opening cue can only start in the first quarter of the animation; with a 2 s
                // duration, that is while the time is under 0.5 s.
                if(animationController.ElapsedTimeInSeconds<(animationController.DurationInSeconds*0.25f))
                    currentSound = gameServices.AudioServices.AudioManager.Play3DCue("Effects - LabDoorOpen", audioEmitter);
            }
            else
                if (doorState == DoorState.Closing)
                {
                    // Time runs backward while closing, so above 75% is the first quarter of the
                    // closing motion; with a 2 s duration, that is while the time is above 1.5 s.
                    if (animationController.ElapsedTimeInSeconds > (animationController.DurationInSeconds * 0.75f))
                        currentSound = gameServices.AudioServices.AudioManager.Play3DCue("Effects - LabDoorClose", audioEmitter);
                }
        }
        #endregion // Overridden protected methods

        #region Private Helper Classes
        /// <summary>
        /// This nested type wins name lookup over the imported XNA AudioEmitter, so the field uses
        /// it. Forward and up are fixed and velocity is zero; only the position changes.
        /// </summary>
        class AudioEmitter : IAudioEmitter
        {
            Vector3 position;

            public Vector3 Forward
            {
                get { return Vector3.Forward; }
            }

            public Vector3 Position
            {
                get
                {
                    return position;
                }
                set
                {
                    position = value;
                }
            }

            public Vector3 Up
            {
                get { return Vector3.Up; }
            }

            public Vector3 Velocity
            {
                get { return Vector3.Zero; }
            }
        }
        #endregion
    }
} // FreedomQuest.Episode101.Scenes
