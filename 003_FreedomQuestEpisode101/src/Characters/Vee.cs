/*
 * Runs a companion character that switches between being driven by physics and being held, with
 * its rigid body taken out of the physics world while held. The PhysicsMode setter moves the body
 * into or out of the world. WorldTransformation and OnUpdate branch on the same physicsMode field,
 * so the mode decides where transforms are read and written and which update steps run. Pickup
 * handles built from locators in the object data supply the hand offset. A collision action
 * registered on the rigid body plays a dialog on hard hits, and a walk sound follows the body
 * while a walk animation plays.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes;
using Tools.GameTypes.GameObjects.AttachedObjects;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.Physics;
using SyroZo.Utilities;
using SyroZo.ContentObjects.AnimationPipeline;

using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.CameraDirecting;

namespace FreedomQuest.Episode101.Characters
{
    /// <summary>
    /// Small robot companion that can be picked up. While held (Off) its rigid body leaves
    /// the world and the model node drives its transform.
    /// </summary>
    class Vee : Character, IPickableObject
    {
        /// <summary>
        /// Set by the constructor loop to the last light the model exposes; LightCastsShadow reads
        /// and writes its shadow flag directly.
        /// </summary>
        PointLightSceneNode light;

        /// <summary>
        /// Registered on the rigid body in the constructor and registered again on every
        /// EnabledChanged event.
        /// </summary>
        CollisionAction collisionAction;
        SimpleAudioEmitter audioEmitter;
        SoundCue walkSound;

        /// <summary>
        /// Backing field for IPickableObject.PhysicsMode; WorldTransformation and OnUpdate both
        /// switch on it.
        /// </summary>
        PhysicsModes physicsMode;

        bool canBeThrown = true;

        /// <summary>
        /// Filled by GetPickupLocators with one handle per "ItemHandLocation" locator; PickupOffset
        /// only reads the first.
        /// </summary>
        List<AttachedHandle> pickupHandles = new List<AttachedHandle>();


        // Constructor ___________________________________________________
        public Vee(GameObjectData data, GameServices gameServices, GameStateManager gameStateManager) : base(data, gameServices)
        {
            GetPickupLocators();

            EnabledChanged += OnEnabledChanged;

            // Each pass overwrites the field, so with several lights only the last enumerated one
            // is kept.
            foreach (KeyValuePair<int, PointLightSceneNode> kv in GraphicalObject.Lights)
            {
                this.light = kv.Value;
            }

            collisionAction = new CollisionAction(gameStateManager);
            gameServices.PhysicsServices.CollisionManager.ActionManager.SetRigidBodyCollisionAction(PhysicalCharacter.RigidBody, collisionAction);

            audioEmitter = new SimpleAudioEmitter();
            walkSound = new SoundCue("Effects - Vee Walk", audioEmitter, gameServices.AudioServices);
            walkSound.Volume = 1;

            smoothPosition.DeadZone = 0.003f;
            smoothPosition.FollowSpeed = 1.0f;
            smoothPosition.MaxDistance = 1.0f;
        }
        // Properties ___________________________________________________
        public bool LightCastsShadow
        {
            get { return light.ShadowCastingEnabled; }
            set { light.ShadowCastingEnabled = value; }
        }
        void IPickableObject.SelectBestPickupHandle(Microsoft.Xna.Framework.Matrix handLocation)
        {
            // No need to do this. There is only one.
        }
        Matrix IPickableObject.PickupOffset
        {
            get
            {
                // Without an "ItemHandLocation" locator the hand holds Vee at an identity offset.
                if (pickupHandles.Count == 0) return Matrix.Identity;
                else return pickupHandles[0].HandleOffset;
            }
        }
        PhysicsModes IPickableObject.PhysicsMode
        {
            get { return physicsMode; }
            set 
            {
                physicsMode = value;

                switch (physicsMode)
                {
                    case PhysicsModes.Default:
                        // Rebuilds the body transform from where the model node was left while
                        // held. Scale is forced to 1 and only the Y rotation is kept, so the body
                        // stands upright. For example, a node rotated (0.3, 1.2, 0.1) at scale 0.5
                        // gives a body rotated (0, 1.2, 0) at scale 1.
                        TransformationMatrixDecomposer tmd = new TransformationMatrixDecomposer(this.GraphicalObject.ModelSceneNode.WorldTransformation, true);
                        tmd.Scale = new Vector3(1);
                        tmd.Rotation = new Vector3(0, tmd.Rotation.Y, 0);
                        PhysicalCharacter.RigidBody.WorldTransformation = tmd.Transformation;

                        // The Contains check keeps the body from being added twice when Default is
                        // assigned again.
                        if (!gameServices.PhysicsServices.World.RigidBodies.Contains(PhysicalCharacter.RigidBody))
                        {
                            gameServices.PhysicsServices.World.RigidBodies.Add(PhysicalCharacter.RigidBody);
                        }
                        break;
                    case PhysicsModes.Off:
                        gameServices.PhysicsServices.World.RigidBodies.Remove(PhysicalCharacter.RigidBody);
                        break;
                    default:
                        // The field is assigned before this throw, so the unexpected mode stays
                        // stored and later WorldTransformation calls throw as well.
                        throw new ApplicationException("Unexpected physics mode: " + physicsMode);
                }
            }
        }
        Vector3 IPickableObject.Velocity
        {
            get { return PhysicalCharacter.RigidBody.LinearVelocity; }
            set { PhysicalCharacter.RigidBody.LinearVelocity = value; }
        }
        RigidBody IPickableObject.RigidBody
        {
            get { return PhysicalCharacter.RigidBody; }
        }
        public bool CanBeThrown
        {
            get { return canBeThrown; }
            set { canBeThrown = value; }
        }
        public override Matrix WorldTransformation
        {
            get
            {
                // While held the rigid body is out of the world, so the model node carries the
                // real transform in both the getter and the setter.
                switch (this.physicsMode)
                {
                    case PhysicsModes.Default:
                        return base.WorldTransformation;
                    case PhysicsModes.Off:
                        return this.GraphicalObject.ModelSceneNode.WorldTransformation;
                    default: throw new ApplicationException("Unexpected physics mode: " + physicsMode);
                }
            }
            set
            {
                switch (this.physicsMode)
                {
                    case PhysicsModes.Default:
                        base.WorldTransformation = value;
                        break;
                    case PhysicsModes.Off:
                        this.GraphicalObject.ModelSceneNode.WorldTransformation = value;
                        break;
                    default: throw new ApplicationException("Unexpected physics mode: " + physicsMode);
                }
            }
        }


        // Methods _______________________________________________________

        protected override void OnUpdate(float elapsedTime)
        {
            // In Default the full base update runs; otherwise only the camera targets, the
            // animation manager and the action manager are updated here.
            if (physicsMode == PhysicsModes.Default)
            {
                base.OnUpdate(elapsedTime);

                if (AnimationManager.BodyAnimation == BodyAnimations.Walk || 
                    AnimationManager.BodyAnimation == BodyAnimations.WalkStealth)
                {
                    // The emitter is moved every frame so the walk sound follows the body, and the
                    // volume of 2 replaces the constructor's 1.
                    audioEmitter.Position = WorldTransformation.Translation;
                    walkSound.Volume = 2;
                    walkSound.Play();
                }
                else
                {
                    walkSound.Stop();
                }
            }
            else
            {
                // A held Vee never plays the walk sound.
                walkSound.Stop();

                // Update player and dialog FaceCameraTarget.
                if (this.DialogCameraTarget != null)
                    (this.DialogCameraTarget as CharacterFaceCameraTarget).Update(elapsedTime);

                // While a cut-scene animation is set, the animation manager and the player camera
                // target are skipped, but the action manager below still updates.
                if (this.AnimationManager.CutSceneAnimation == null)
                {
                    this.AnimationManager.Update(elapsedTime);

                    // Update player locking
                    if (this.PlayerCameraTarget is CharacterCameraTarget)
                        (this.PlayerCameraTarget as CharacterCameraTarget).Update(elapsedTime);
                }

                this.ActionManager.Update(elapsedTime);
            }
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Registers the collision action again each time Enabled changes, whatever the new
            // value.
            gameServices.PhysicsServices.CollisionManager.ActionManager.SetRigidBodyCollisionAction(PhysicalCharacter.RigidBody, collisionAction);

            if (physicsMode == PhysicsModes.Off)
            {
                // Mode didnt change, but the phyics character must be removed if disabled.
                gameServices.PhysicsServices.World.RigidBodies.Remove(PhysicalCharacter.RigidBody);
            }
        }


        // Helper methods ________________________________________________
        private void GetPickupLocators()
        {
            // Only AttachedLocator entries named "ItemHandLocation" become handles. Each handle is
            // bound to its locator's bone and also added to the model node's attached objects,
            // which is what writes its CombinedTransform.
            foreach (AttachedObject o in Data.AttachedObjects)
            {
                if (o is AttachedLocator)
                {
                    AttachedLocator l = o as AttachedLocator;
                    if (l.Name == "ItemHandLocation")
                    {
                        BonePose bone = GraphicalObject.ModelSceneNode.BonePoses[l.BoneIndex];
                        AttachedHandle handle = new AttachedHandle(bone, l.Offset, GraphicalObject.ModelSceneNode);
                        pickupHandles.Add(handle);
                        GraphicalObject.ModelSceneNode.AttachedObjects.Add(handle);
                    }
                }
            }
        }


        // Private Classes _______________________________________________

        private class AttachedHandle : IAttachable
        {
            /// <summary>
            /// Adapter the model node fills in: whatever the node writes to CombinedTransform is
            /// also exposed as HandleOffset, which Vee returns as PickupOffset.
            /// </summary>
            BonePose bone;
            Matrix offset;
            ModelSceneNode modelSceneNode;
            Matrix combinedMatrix;

            Matrix handleOffset;

            public AttachedHandle(BonePose bone, Matrix offset, ModelSceneNode modelSceneNode)
            {
                this.bone = bone;
                this.offset = offset;
                this.modelSceneNode = modelSceneNode;
            }

            BonePose IAttachable.AttachedBone
            {
                get { return bone; }
            }
            Matrix IAttachable.CombinedTransform
            {
                get
                {
                    return combinedMatrix;
                }
                set
                {
                    combinedMatrix = value;
                    // HandleOffset mirrors the last combined transform written; before the first
                    // write it is the all-zero default Matrix.
                    handleOffset = combinedMatrix;
                }
            }
            Matrix IAttachable.LocalTransform
            {
                get { return offset; }
            }

            public bool IsAbsolute
            {
                get { return false; }
            }

            public Matrix HandleOffset
            {
                get { return handleOffset; }
            }
        }

        /// <summary>
        /// Plays a dialog when something hits Vee in Playing state at speed 5 or more, at most
        /// once per second.
        /// </summary>
        private class CollisionAction : ICollisionAction
        {
            GameStateManager gameStateManager;

            /// <summary>
            /// Starting at construction time means hits within the first second after Vee is
            /// created play no dialog.
            /// </summary>
            DateTime lastTime = DateTime.Now;
            public CollisionAction(GameStateManager gameStateManager)
            {
                this.gameStateManager = gameStateManager;
            }
            public void Run(ExtendedContactData contact)
            {
                if (contact.CollisionType != ContactType.Hit) return;
                if (gameStateManager.CurrentGameState != GameStates.Playing) return;

                DateTime now = DateTime.Now;
                // lastTime only moves when the dialog plays, so ignored hits never extend the
                // one-second window. For example, with a dialog at 0 s, a speed 8 hit at 0.5 s is
                // ignored, a speed 3 hit at 1.2 s is ignored, and a speed 6 hit at 1.4 s plays.
                if ((now.Subtract(lastTime)).TotalSeconds < 1) return;

                if (contact.ContactVelocity.Length() < 5) return;

                lastTime = now;
                // The dialog is looked up by key in the story state's actions and cast to
                // DialogProperties with as.
                gameStateManager.StoryManager.PlayDialog(gameStateManager.GameWorldState.StoryState.StoryActions["Dialog0086"] as Tools.GameTypes.Story.StoryActions.DialogProperties);
            }
        }
    }
}
