/*
 * Simulates a large fan whose rotation speed eases toward a target speed, both kept within -1 to
 * 1. Each update advances the speed, places and plays or stops the fan sound with pitch equal to
 * the absolute speed, keeps the collision body out of the physics world while spinning fast, and
 * turns the body about its Y axis. Only the target speed is saved; loading sets the current speed
 * straight to it.
 */
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;
using SyroZo.Physics;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Audio;
using System;
using FreedomQuest.Common.SaveLoad;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0005Fan : SceneGameObject
    {
		SimpleAudioEmitter audioEmitter;
		SoundCue fanSound;
        
		/// <summary>
		/// Base rate of the easing: the speed moves by at least 1/10 per second, so even a full
		/// change from 1 to 0 takes at most 10 seconds.
		/// </summary>
		float timeNeededForTurnOff = 10f;
        float rotationSpeed = 1.0f;
        const string isTargetSpeedSaveNodeName = "TargetSpeed";
        float targetSpeed = 1.0f;

        public Scene0005Fan(GameObjectData data, GameServices gameServices) 
            : base(data, gameServices)
        {
			audioEmitter = new SimpleAudioEmitter();
			fanSound = new SoundCue("Effects - Giant Fan", audioEmitter, gameServices.AudioServices);
			fanSound.Volume = 1.0f;
			this.EnabledChanged += new EventHandler(OnEnabledChanged);

            this.TargetSpeed = 1.0f;
            this.RotationSpeed = 1.0f;
        }

        public override SaveDataNode GetSaveData()
        {
            SaveDataNode node = base.GetSaveData();
            node.Attributes[Scene0005Fan.isTargetSpeedSaveNodeName] = this.TargetSpeed.ToString();

            return node;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            if (!saveData.Attributes.ContainsKey(Scene0005Fan.isTargetSpeedSaveNodeName))
            {
                TargetSpeed = 1.0f;
                RotationSpeed = 1.0f;
            }
            else
            {
                // Both speeds take the saved value, so the fan resumes without easing; the setters
                // clamp it to -1..1.
                this.RotationSpeed = TargetSpeed = float.Parse(saveData.Attributes[Scene0005Fan.isTargetSpeedSaveNodeName]);
            }
        }

		protected override void OnUpdate(float elapsedTime)
		{
            base.OnUpdate(elapsedTime);
            
            // The step grows with the gap: from 1 toward 0 with 0.1 s elapsed it is 0.01 × (1 + 1)
            // = 0.02, giving 0.98. Overshoot is clamped to the target, and an equal speed falls
            // into the lower branch and is clamped straight back.
            if(RotationSpeed < TargetSpeed)
            {
                RotationSpeed += (elapsedTime / timeNeededForTurnOff) * (1.0f + TargetSpeed - RotationSpeed);
                if(RotationSpeed > TargetSpeed)
                {
                    RotationSpeed = TargetSpeed;
                }
            }
            else
            {
                RotationSpeed -= (elapsedTime / timeNeededForTurnOff) * (1.0f + RotationSpeed - TargetSpeed);
                if(RotationSpeed < TargetSpeed)
                {
                    RotationSpeed = TargetSpeed;
                }
            }

            audioEmitter.Position = this.BoundingVolume.Center;

            if (Math.Abs(RotationSpeed) > 0.0f)
            {
                fanSound.Play();
            }
            else
            {
                fanSound.Stop();
            }

            // Overrides the 1.0 set in the constructor on every update.
            fanSound.Volume = 0.9f;

            // Only a forward speed above 0.1 removes the body; slow or reverse rotation puts it
            // back if missing.
            if (RotationSpeed > 0.1)
            {
                physicsWorld.RigidBodies.Remove(rigidBody);
            }
            else
            {
                if (!physicsWorld.RigidBodies.Contains(rigidBody))
                {
                    physicsWorld.RigidBodies.Add(rigidBody);
                }
            }

            // The field is negated and scaled by 4 about Y, then multiplied by the frame time, so
            // the turn passed to GetNewOrientation grows with both speed and elapsed time.
            Vector3 rotation = new Vector3(0, -rotationSpeed * 4, 0);

            Quaternion newOrientation = rigidBody.Orientation.GetNewOrientation(rotation * elapsedTime);

            rigidBody.WorldTransformation = MatrixExtension.CreateTransformation(newOrientation, rigidBody.Position);
		}

        public float RotationSpeed
        {
            get
            {
                return rotationSpeed;
            }
            set
            {
                if (value > 1.0f)
                {
                    value = 1.0f;
                }
                
                if (value < -1.0f)
                {
                    value = -1.0f;
                }

                rotationSpeed = value;
                // Pitch follows the clamped magnitude, so reverse and forward spin sound alike.
                fanSound.Pitch = (float)Math.Abs(rotationSpeed);
            }
        }

        public float TargetSpeed
        {
            get
            {
                return targetSpeed;
            }
            set
            {
                if (value > 1.0f)
                {
                    value = 1.0f;
                }

                if (value < -1.0f)
                {
                    value = -1.0f;
                }

                targetSpeed = value;
            }
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
        }
    }
}
