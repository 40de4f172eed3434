/*
 * Runs a hostile flying robot: it fires a timed particle beam from a gun locator on its model
 * toward a target character, and plays a warning sound while it is aware. FireRayGun sets the
 * target and arms a one-second countdown. Each OnUpdate then stretches the beam's line emitter
 * from the locator to the target until the countdown runs out. The constructor finds the gun bone
 * and the locator in the model's attached-object data, and an Enabled change adds or removes the
 * beam particle from the scene.
 */
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement.RenderableNodes;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Services;
using SyroZo.Audio;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.AttachedObjects;
using Microsoft.Xna.Framework.Graphics;
using System;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.ParticleSystem.Emitters;
using Tools.ContentObjects.ParticleObjectsPipeline;

namespace FreedomQuest.Episode101.Characters
{
    class FlyingRobot : Character
    {
        /// <summary>
        /// Attachment that lets the model place a point at a fixed offset from one bone; OnUpdate
        /// reads its combined transform's translation as the beam's start.
        /// </summary>
        private class GunLocator : IAttachable
        {
            private  AttachedLocator locator;
            private BonePose bone;
            private Matrix combinedTransform;

            /// <summary>
            /// Registers itself in the model's attached objects and caches the bone pose at the
            /// locator's bone index, so the locator must be non-null and its index valid for the
            /// model.
            /// </summary>
            public GunLocator(ModelSceneNode model, AttachedLocator locator)
            {
                this.locator = locator;
                model.AttachedObjects.Add(this);
                this.bone = model.BonePoses[locator.BoneIndex];
            }

            public BonePose AttachedBone
            {
                get
                {
                    return this.bone;
                }
            }

            public Matrix CombinedTransform
            {
                get
                {
                    return combinedTransform;
                }
                // Stores whatever transform is assigned; nothing in this class computes it, so the
                // beam start is only as current as the last assignment.
                set
                {
                    combinedTransform = value;
                }
            }

            public Matrix LocalTransform
            {
                get
                {
                    return locator.Offset;
                }
            }

            public bool IsAbsolute
            {
                get
                {
                    return true;
                }
            }
        }

        private const string WarningCueName = "Effects - FlyingRobotWarning";
        private const string GunCueName = "Effects - FlyingRobotGun";

        private int gunBoneIndex;
        private ParticleObject gunParticle;
        private IAnimationController gunBoneAnimationController;
        private GunLocator gunLocator;
        private SoundCue warningSound;
        private SoundCue gunSound;

        private float rayGunRemainedTime;
        private Character targetCharacter;
        private bool isAware = false;

        public FlyingRobot(GameObjectData data, GameServices gameServices)
            : base(data, gameServices)
        {
            // Two names are looked for: particle data named GunParticle gives the gun bone, and
            // any other object named LaserStartPosition becomes the beam start.
            foreach (AttachedObject attachedObject in data.AttachedObjects)
            {
                if (attachedObject is AttachedParticleData)
                {
                    AttachedParticleData attachedParticleData = attachedObject as AttachedParticleData;  
                    if (attachedParticleData.Name == "GunParticle")
                    {
                        gunBoneIndex = attachedParticleData.BoneIndex;
                        gunBoneAnimationController = GraphicalObject.ModelSceneNode.BonePoses[gunBoneIndex].CurrentController;
                    }
                }
                else if (attachedObject.Name == "LaserStartPosition")
                {
                    // Uses an "as" cast, so the locator passed in is null when the object is not
                    // an AttachedLocator.
                    gunLocator = new GunLocator(GraphicalObject.ModelSceneNode, attachedObject as AttachedLocator);
                }
            }

            gunParticle = gameServices.GameEntityFactory.CreateParticle("FlyingRobotGunParticle");

            warningSound = new SoundCue(WarningCueName, new SimpleAudioEmitter(), gameServices.AudioServices);
            warningSound.Volume = 1.0f;

            gunSound = new SoundCue(GunCueName, new SimpleAudioEmitter(), gameServices.AudioServices);
            gunSound.Volume = 2.0f;

            // Keeps the beam particle's scene node attached to the root only while the robot is
            // enabled.
            EnabledChanged += new EventHandler(OnEnabledChanged);
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            if (Enabled == true)
            {
                gunParticle.SceneNode.AddToRootSceneNode();
            }
            else
            {
                gunParticle.SceneNode.RemoveFromParent();
            }
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Seconds left on the current shot. FireRayGun sets 1.0, so at 60 frames per second
            // (about 0.0167 s each) the beam lasts about 60 frames, then Power drops to 0 until
            // the next shot.
            rayGunRemainedTime -= elapsedTime;
            if (rayGunRemainedTime > 0)
            {
                gunParticle.Power = 1.0f;
                Vector3 enemyLocation = targetCharacter.PhysicalCharacter.RigidBody.Position;
                // Aims at three quarters of the target's height above its rigid body position; a
                // target 2.0 tall is hit 1.5 above that point.
                enemyLocation += new Vector3(0, targetCharacter.CharacterProperties.PhysicalProperties.Height * 0.75f, 0);
                
                LineEmitterShape gunEmitterShape = gunParticle.ParticleObjectData.EmitterNodes[0].EmitterShape as LineEmitterShape;
                gunEmitterShape.StartPoint = gunLocator.CombinedTransform.Translation;
                gunEmitterShape.EndPoint = enemyLocation;
            }
            else
            {
                gunParticle.Power = 0;
            }

            ((warningSound.AudioEmitter as SimpleAudioEmitter)).Position = base.PhysicalCharacter.RigidBody.Position + new Vector3(0, CharacterProperties.PhysicalProperties.Height / 2, 0);
            ((gunSound.AudioEmitter as SimpleAudioEmitter)).Position = base.PhysicalCharacter.RigidBody.Position + new Vector3(0, CharacterProperties.PhysicalProperties.Height / 2, 0);
        }

        public void FireRayGun(Character targetCharacter)
        {
            // Firing again mid-shot restarts the countdown at a full second and retargets the
            // beam.
            rayGunRemainedTime = 1.0f;
            this.targetCharacter = targetCharacter;

            gunSound.Play();
        }

        public bool IsAware
        {
            get
            {
                return isAware;
            }
            set
            {
                isAware = value;
                // Each assignment of true calls Play again, even when already aware; false stops
                // the warning.
                if (isAware == true)
                {
                    warningSound.Play();
                }
                else
                {
                    warningSound.Stop();
                }
            }
        }
    }
}
