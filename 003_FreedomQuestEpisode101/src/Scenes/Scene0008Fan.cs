using System;
using Microsoft.Xna.Framework;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.ContentObjects.GameObjectsPipeline;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.SaveLoad;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    /// <summary>
    /// Custom entity representing the fan in scene 8.
    /// </summary>
    internal class Scene0008Fan : SceneGameObject
    {
        private const string isTurnedOnSaveNodeName = "IsTurnedOn";

        private SimpleAudioEmitter audioEmitter;
        private SoundCue fanSound;
        private AnimationController animationController;
        /// <summary>
        /// Going from stopped to full speed, or back, takes 5 seconds.
        /// </summary>
        private float timeNeededForTurnOff = 5;
        private float rotationSpeed = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="Scene0008Fan"/> class.
        /// </summary>
        /// <param name="data">Element data.</param>
        /// <param name="gameServices">Game services.</param>
        public Scene0008Fan(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            this.audioEmitter = new SimpleAudioEmitter();
            this.fanSound = new SoundCue("Effects - LabFan", this.audioEmitter, gameServices.AudioServices);
            this.EnabledChanged += new EventHandler(this.OnEnabledChanged);

            // Only the first animation of the model is driven by the fan speed.
            this.animationController = this.GraphicalObject.ModelSceneNode.AnimationControllers[this.GraphicalObject.ModelSceneNode.Animations[0].Name] as AnimationController;
            // Setting the property rather than the field also pushes speed 0 to the sound and
            // animation.
            this.RotationSpeed = 0;
            this.IsTurnedOn = false;
        }

        /// <inheritdoc/>
        public override SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = base.GetSaveData();
            // Only the on/off state is saved; the speed is rebuilt from it on load.
            saveData.Attributes[isTurnedOnSaveNodeName] = this.IsTurnedOn.ToString();
            return saveData;
        }

        /// <inheritdoc/>
        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);
            // A missing key loads as off.
            if (saveData.Attributes.ContainsKey(isTurnedOnSaveNodeName) == true && bool.Parse(saveData.Attributes[isTurnedOnSaveNodeName]) == true)
            {
                // If the fan is supposed to be turned on, start it at full speed.
                this.IsTurnedOn = true;
                // A loaded fan jumps straight to its end speed instead of ramping.
                this.RotationSpeed = 1;
            }
            else
            {
                this.IsTurnedOn = false;
                this.RotationSpeed = 0;
            }
        }

        /// <inheritdoc/>
        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // If the fan is not on, then it will slowly decrease the fan's speed.
            if (this.IsTurnedOn == true)
            {
                // Speed changes by elapsedTime/5 each frame, and the setter clamps it to 0..1.
                this.RotationSpeed += elapsedTime / this.timeNeededForTurnOff;
            }
            else
            {
                this.RotationSpeed -= elapsedTime / this.timeNeededForTurnOff;
            }

            // The emitter follows the fan so the sound is positioned at it.
            audioEmitter.Position = this.BoundingVolume.Center;
            if (this.RotationSpeed > 0)
            {
                // Play is called every frame while the speed is above 0.
                this.fanSound.Play();
            }
            else
            {
                this.fanSound.Stop();
            }
        }

        /// <summary>
        /// Gets or sets the rotation speed of this fan.  Value must be between 0 and 1.
        /// </summary>
        public float RotationSpeed
        {
            get
            {
                return this.rotationSpeed;
            }
            set
            {
                if (value > 1)
                {
                    value = 1;
                }

                if (value < 0)
                {
                    value = 0;
                }

                this.rotationSpeed = value;
                // At speed 1 the pitch is 1, the volume is 0.7 and the animation plays at twice
                // its rate; all three fall to 0 together.
                this.fanSound.Pitch = value;
                this.fanSound.Volume = value * .7f;
                this.animationController.SpeedFactor = value * 2;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the fan is turned on.
        /// </summary>
        public bool IsTurnedOn { get; set; }

        /// <summary>
        /// This method is called whenever this enitity is disabled.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Whenever a new scene is loaded, then this entity will be disabled.
            // Since this entity has a sound effect, turn it off if not enabled.
            if (this.Enabled == false)
            {
                // Without this the sound could keep playing after the scene changes, since
                // OnUpdate no longer stops it.
                this.fanSound.Stop();
            }
        }
    }
}
