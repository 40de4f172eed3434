/*
 * Models a fan whose spin speed ramps toward 2 while on and toward 0 while off, and ties pitch,
 * volume, animation speed and a physics force field to that speed. The toggle methods only flip a
 * flag. OnUpdate does the ramping, moves the sound and the field to the fan, and plays or stops
 * the sound. The force field is in the physics world only while the item is enabled, through the
 * EnabledChanged handler.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Physics;
using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Entities;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    class Fan : Item
    {
        #region Fields

        private GameServices gameServices;
        private SimpleAudioEmitter audioEmitter;
        private SoundCue fanSound;
        private AnimationController animationController;
        private FanForceField forceField;
        private bool isOn;
        private float rotationSpeed = 1.0f;

        #endregion Fields

        #region Constructors

        public Fan(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            this.gameServices = gameServices;
            audioEmitter = new SimpleAudioEmitter();
            fanSound = new SoundCue("Effects - Fan", audioEmitter, gameServices.AudioServices);
            animationController = base.CurrentAnimation as AnimationController;
            // Runs the setter, which needs fanSound and animationController already assigned; it
            // zeroes pitch, volume and animation speed and overrides the field's initial 1.0.
            RotationSpeed = 0.0f;
            forceField = new FanForceField();
            forceField.Range = 1.0f;

            EnabledChanged += new EventHandler(OnEnabledChanged);
        }

        #endregion Constructors
        #region Properties

        public float RotationSpeed
        {
            get
            {
                return rotationSpeed;
            }
            set
            {
                // Speed stays in 0..2, so pitch and volume below land in 0..1.
                if(value < 0.0f) value = 0.0f;
                if(value > 2.0f) value = 2.0f;

                rotationSpeed = value;
                fanSound.Pitch = value * 0.5f;
                fanSound.Volume = value * 0.5f;
                animationController.SpeedFactor = value;
            }
        }

        #endregion Properties
        #region Methods

        public void TurnOn()
        {
            isOn = true;
        }

        public void TurnOff()
        {
            isOn = false;
        }

        public void ToggleOnOff()
        {
            this.isOn = !isOn;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            if(isOn)
            {
                // At 0.5 per second a stopped fan takes 4 seconds to reach full speed 2, and the
                // same time to stop.
                RotationSpeed += elapsedTime * 0.5f;
            }
            else
            {
                RotationSpeed -= elapsedTime * 0.5f;
            }

            audioEmitter.Position = this.WorldTransformation.Translation;

            if(rotationSpeed <= float.Epsilon)
            {
                fanSound.Stop();
            }
            else
            {
                fanSound.Play();
            }

            // Pushes along the fan's local -Z with strength 40 per unit of speed, 80 at full
            // speed; TransformNormal applies only the rotation and scale of the world matrix, not
            // its translation.
            Vector3 forceVector = -Vector3.UnitZ * 40.0f * rotationSpeed;
            forceVector = Vector3.TransformNormal(forceVector, this.WorldTransformation);
            forceField.ForceVector = forceVector;
            forceField.Position = this.WorldTransformation.Translation - new Vector3(0.0f, 0.5f, 0.0f);
            forceField.Range = 3.0f;
            forceField.RadialRange = 1.0f;
            
            base.OnUpdate(elapsedTime);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            if(Enabled) 
            {
                gameServices.PhysicsServices.World.ForceFields.Add(forceField);
            }
            else
            {
                gameServices.PhysicsServices.World.ForceFields.Remove(forceField);
            }
        }

        #endregion Methods
    }
}
