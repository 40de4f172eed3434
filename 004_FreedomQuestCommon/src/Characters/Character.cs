/*
 * Turns a game object into a physically simulated, animated character that can hold one object in
 * its hand and keep others in an inventory. A held character from the inventory is shown on the
 * character's shoulder. The constructor builds several parts in an order where later parts read
 * earlier ones: the locators bound to model bones, the physics body and its position smoother, the
 * animation and camera targets, and the hand and inventory managers. Each update steps physics,
 * animation and smoothing, then copies the smoothed transformation to the model. During a
 * cut-scene animation only the animation and the camera targets advance. The hand and inventory
 * contents live in the gameplay properties, which both managers reach through the character on
 * each call; those properties are saved and reloaded as a named child node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyroZo.SceneManagement.RenderableNodes;
using FreedomQuest.Common.CameraDirecting;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using SyroZo.Physics.PhysicalCharacters;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Tools.GameTypes.GameObjects.AttachedObjects;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.Utilities;
using SyroZo.Audio;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Physics;

namespace FreedomQuest.Common.Characters
{
    /// <summary>
    /// A game object driven by a PhysicalCharacter body; its WorldTransformation reads the smoothed
    /// body placement and writes to the body itself.
    /// </summary>
    public class Character : GameObject
    {
        #region Fields (13) 

        /// <summary>
        /// Names the gameplay-properties child node on save, and is used to find that node again on
        /// load, so both sides must agree.
        /// </summary>
        private const string gameplayPropertiesName = "GameplayProperties";
        protected readonly GameServices gameServices;
        /// <summary>
        /// Built first in the constructor; ObjectInHand's Initialize later depends on its
        /// CharacterInHandLocator.
        /// </summary>
        private CharacterSpecialLocators specialLocators = null;
        private CharacterPropertiesData characterProperties;
        private CharacterGameplayProperties gameplayProperties;
        /// <summary>
        /// Created lazily by PlayerCameraTarget, so OnUpdate only advances it once something has
        /// asked for it.
        /// </summary>
        private PlayerCameraTarget2 playerCameraTarget = null;
        private CharacterFaceCameraTarget dialogCameraTarget = null;
        private CharacterAnimationManager animationManager;
        private ObjectInHand objectInHandManager;
        private ObjectsInInventory objectsInInventoryManager;
        private PhysicalCharacter physicalCharacter;
        /// <summary>
        /// Follows the rigid body and supplies the translation used for rendering and for
        /// WorldTransformation.
        /// </summary>
        protected SmoothPosition smoothPosition;
        /// <summary>
        /// Stays null when the action manager has no function named FootSteps, and then OnUpdate
        /// plays no footsteps.
        /// </summary>
        private FootStepsCollisionAction footStepsCollisionAction = null;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// Constructor.
        /// </summary>
        public Character(GameObjectData data, GameServices gameServices) : base(data, gameServices)
        {
            // Throws before any other setup when the data has no character properties, because
            // physics, locators and camera targets all read them.
            characterProperties = data.CharacterProperties;
            if (characterProperties == null)
                throw new ArgumentException("The game-object data does not have character properties.", "data");

            
            // Locators are resolved from the data's attached objects and the model scene node,
            // both of which come from the base object.
            this.specialLocators = new CharacterSpecialLocators(this);
            // Must be assigned before InitializePhysics, which reads the physics world through
            // this field.
            this.gameServices = gameServices;
            // Built from the data's gameplay properties; LoadFromSavedData later replaces it with
            // a new instance.
            this.gameplayProperties = new CharacterGameplayProperties(this.characterProperties.GameplayProperties, gameServices);

            // Creates physicalCharacter and smoothPosition. The footstep action on the next line
            // wraps physicalCharacter, so it has to come second.
            this.InitializePhysics();
            this.InitializeFootStepSound(gameServices.PhysicsServices.CollisionManager.ActionManager, gameServices.AudioServices.AudioManager);

            animationManager = new CharacterAnimationManager(GraphicalObject.ModelSceneNode, this.Data.CharacterProperties.AnimationMapping);
            // Uses half the physical width, e.g. a width of 0.6 gives 0.3.
            dialogCameraTarget = new CharacterFaceCameraTarget(Data, GraphicalObject.ModelSceneNode, characterProperties.PhysicalProperties.Width / 2.0f);

            // ObjectInHand's constructor reads GameplayProperties.ObjectInHand and the special
            // locators, so both must exist by this point.
            this.objectInHandManager = new ObjectInHand(this);
            this.objectsInInventoryManager = new ObjectsInInventory(this);
            // Subscribed last, so the handler only runs once physics and both managers exist.
            this.EnabledChanged += this.OnEnabledChanged;
        }

        #endregion Constructors 

        #region Properties (15) 

        public CharacterSpecialLocators SpecialLocators
        {
            get { return this.specialLocators; }
        }

        public CharacterPropertiesData CharacterProperties
        {
            get { return this.characterProperties; }
        }

        public CharacterGameplayProperties GameplayProperties
        {
            get { return this.gameplayProperties; }
        }


        /// <summary>
        /// Virtual so subclasses can supply another target; the default target is made on first
        /// access and then reused.
        /// </summary>
        public virtual ICameraTarget PlayerCameraTarget
        {
            get 
            {
                if (playerCameraTarget == null)
                    this.playerCameraTarget = new PlayerCameraTarget2(this); ;

                return playerCameraTarget; 
            }
        }

        public virtual ICameraTarget DialogCameraTarget
        {
            get 
            {
                // Normally already set by the constructor; this rebuild only runs if the field is
                // null, and it uses the same half-width as the constructor.
                if (dialogCameraTarget == null)
                    dialogCameraTarget = new CharacterFaceCameraTarget(Data, GraphicalObject.ModelSceneNode, characterProperties.PhysicalProperties.Width / 2.0f);
                
                return dialogCameraTarget;
            }
        }

        public PhysicalCharacter PhysicalCharacter
        {
            get { return this.physicalCharacter; }
        }

        public CharacterAnimationManager AnimationManager
        {
            get { return this.animationManager; }
        }

        public bool IsCrouching
        {
            get
            {
                // True during any of the three crouch phases, so the start and end transitions
                // also count as crouching.
                if (this.animationManager.BodyAnimation == BodyAnimations.CrouchStart ||
                    this.animationManager.BodyAnimation == BodyAnimations.Crouch ||
                    this.animationManager.BodyAnimation == BodyAnimations.CrouchEnd)
                    return true;

                return false;
            }
        }

        public ObjectInHand ObjectInHandManager
        {
            get { return objectInHandManager; }
        }

        public ObjectsInInventory ObjectsInInventoryManager
        {
            get { return objectsInInventoryManager; }
        }

        public ItemPropertiesData ItemProperties
        {
            get
            {
                // Returns the data's item properties, which are null when the data has none.
                if (this.Data.ItemProperties == null)
                    return null;

                return this.Data.ItemProperties;
            }
        }


        public override Matrix WorldTransformation
        {
            get
            {
                // Combines the rotation from the rigid body with the translation from the
                // smoother.
                return SmoothTransformation;
            }
            set
            {
                // Moves the physics body itself, then resets the smoother so smoothing restarts
                // from the new placement.
                physicalCharacter.RigidBody.WorldTransformation = value;
                smoothPosition.Reset();
            }
        }

        #endregion Properties 

        #region Methods (9) 

        // Public Methods (2) 

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Keeps the physics body in step with the character's enabled state, then lets the
            // hand and inventory managers pass that state on to the objects they hold.
            physicalCharacter.Enabled = this.Enabled;

            this.objectInHandManager.OnCharacterEnabledChaged();
            this.objectsInInventoryManager.OnCharacterEnabledChaged();
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // While a cut-scene animation is set, physics, smoothing, footsteps and the model
            // transformation are all skipped; the model's transformation is left as it is, and
            // only the animation and camera targets advance.
            if (this.animationManager.CutSceneAnimation != null)
            {
                animationManager.Update(elapsedTime);
                if (playerCameraTarget != null)
                {
                    playerCameraTarget.Update(elapsedTime);
                }
                if (dialogCameraTarget != null)
                {
                    dialogCameraTarget.Update(elapsedTime);
                }
            }
            else
            {
                // Physics runs first, so animation, smoothing and the camera targets all see this
                // frame's body state.
                physicalCharacter.Update(elapsedTime);
                animationManager.Update(elapsedTime);
                // Smoothing follows the body after it has moved; SmoothTransformation below reads
                // the result.
                smoothPosition.Update(elapsedTime);

                if (playerCameraTarget != null)
                {
                    playerCameraTarget.Update(elapsedTime);
                }

                if (dialogCameraTarget != null)
                {
                    dialogCameraTarget.Update(elapsedTime);
                }

                //------------------------------
                // Foot steps
                //------------------------------
                if (footStepsCollisionAction != null)
                {
                    // Footsteps only exist when the FootSteps function was found at construction.
                    footStepsCollisionAction.Update(elapsedTime);
                }

                //--------------------------------------------
                // Set model's transformation
                //--------------------------------------------
                this.GraphicalObject.ModelSceneNode.WorldTransformation = SmoothTransformation;
            }

            //--------------------------------------------
            // Let other stuff update
            //--------------------------------------------
            base.OnUpdate(elapsedTime);
        }

        public override SaveDataNode GetSaveData()
        {
            // Extends the base save node: it tags the entity type as Character and nests the
            // gameplay properties under the fixed child name, so LoadFromSavedData can find them.
            SaveDataNode saveData = base.GetSaveData();

            saveData.Attributes[GameObject.entityTypeAttributeName] = "Character";

            SaveDataNode gameplayPropertiesSaveData = this.gameplayProperties.GetSaveData();
            gameplayPropertiesSaveData.Name = Character.gameplayPropertiesName;

            saveData.ChildNodes.Add(gameplayPropertiesSaveData);

            return saveData;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);

            // Looks up the child by the same name GetSaveData wrote and replaces the gameplay
            // properties with a fresh instance built from it. The managers read the hand and
            // inventory through the character on each call, so they see the new instance.
            SaveDataNode gameplayPropertiesSaveData = saveData.ChildNodes[Character.gameplayPropertiesName];
            this.gameplayProperties = new CharacterGameplayProperties(gameplayPropertiesSaveData, this.gameServices);

        }

        private Matrix SmoothTransformation
        {
            get
            {
                // Keeps the body's rotation but swaps in the smoothed translation. For example, a
                // body at (2, 0, 5) with the smoother still at (1.9, 0, 4.9) renders at the
                // smoothed point with the body's facing.
                Matrix transformation = this.physicalCharacter.RigidBody.WorldTransformation;
                transformation.Translation = this.smoothPosition.Position;

                return transformation;
            }
        }

        public Vector3 ActualLinearVelocity
        {
            // Reported by the smoother rather than read from the rigid body.
            get { return this.smoothPosition.ActualLinearVelocity; }
        }

        private void InitializePhysics()
        {
            // Sizes and the foot and ray settings come from the character's physical properties,
            // while mass and material come from the object's general physical attributes.
            physicalCharacter = new PhysicalCharacter(this.gameServices.PhysicsServices.World);
            physicalCharacter.CharacterHeight = this.characterProperties.PhysicalProperties.Height;
            physicalCharacter.CharacterWidth = this.characterProperties.PhysicalProperties.Width;
            physicalCharacter.RayLength = this.characterProperties.PhysicalProperties.RayLength;
            physicalCharacter.RayWidth = this.characterProperties.PhysicalProperties.RayWidth;
            physicalCharacter.FeetMaterialId = this.characterProperties.PhysicalProperties.FeetMaterialId;
            // A body that could sleep would stop being simulated while at rest; this body always
            // stays active.
            physicalCharacter.RigidBody.CanSleep = false;
            physicalCharacter.RigidBody.Mass = this.Data.PhysicalAttributes.Mass;
            physicalCharacter.RigidBody.MaterialId = this.Data.PhysicalAttributes.MaterialId;
            // Linear and angular damping are both fixed at 0.99 for every character.
            physicalCharacter.RigidBody.LinearDamping = 0.99f;
            physicalCharacter.RigidBody.AngularDamping = 0.99f;

            // The smoother wraps the rigid body just configured; dead zone 0.01, follow speed 0.75
            // and max distance 1 are the same for every character.
            this.smoothPosition = new SmoothPosition(physicalCharacter.RigidBody);
            this.smoothPosition.DeadZone = 0.01f;
            this.smoothPosition.FollowSpeed = 0.75f;
            this.smoothPosition.MaxDistance = 1;
        }

        private void InitializeFootStepSound(CollisionActionManager collisionActionManager, AudioManager audioManager)
        {
            // Searches the object's action functions for one named FootSteps, ignoring case, and
            // takes the first match; if none is found, footStepsCollisionAction stays null.
            IFunction footStepsFunction = null;
            foreach (KeyValuePair<int, IFunction> function in base.ActionManager.Functions)
            {
                if (String.Compare(function.Value.Name, "FootSteps", true) == 0)
                {
                    footStepsFunction = function.Value;
                    break;
                }
            }

            if (footStepsFunction != null)
            {
                // Combines the physical body, the audio manager and the found function into the
                // action that OnUpdate advances each frame.
                footStepsCollisionAction = new FootStepsCollisionAction(this.physicalCharacter, audioManager, footStepsFunction);
            }
        }

        #endregion Methods 

        #region Nested Classes (4) 

        /// <summary>
        /// Manages the inventory list kept in the gameplay properties. The first character in that
        /// list is carried on the shoulder locator, and every other entry is kept disabled.
        /// </summary>
        public class ObjectsInInventory
        {
            #region Fields (2) 

            private Character character;
            /// <summary>
            /// Holds the exact wrapper instance that was attached to the shoulder locator.
            /// GetObjectOnShoulder builds a new wrapper on each call, and the locator's list
            /// removes entries by reference because the wrapper defines no Equals, so only this
            /// instance can be detached.
            /// </summary>
            private ObjectOnShoulderAttachable previousObjectOnShoulder;

            #endregion Fields 

            #region Constructors (1) 

            public ObjectsInInventory(Character character)
            {
                this.character = character;
            }
            #endregion Constructors 

            #region Methods (5) 

            // Public Methods (3) 

            public bool HasObject(string objectId)
            {
                // Matches characters by their character-properties id and items by their
                // item-properties id, returning on the first hit; inventory entries of any other
                // type are never matched.
                foreach (GameObject gameObject in this.character.gameplayProperties.ObjectsInInventory)
                {
                    if (gameObject is Character && (gameObject as Character).characterProperties.Id == objectId)
                    {
                        return true;
                    }
                    else if(gameObject is Item && (gameObject as Item).ItemProperties.Id == objectId)
                    {
                        return true;
                    }
                }

                return false;
            }

            public virtual void Update(float elapsedTime, GameStateManager gameStateManager)
            {
                // A new wrapper around the first character in the inventory, or null if there is
                // none.
                ObjectOnShoulderAttachable objectOnShoulder = this.GetObjectOnShoulder();

                // The shoulder object has physics turned off and is enabled on both flags, then
                // updated here; the loop at the end of this method disables every other inventory
                // entry.
                if (objectOnShoulder != null)
                {
                    (objectOnShoulder.GamObject as IPickableObject).PhysicsMode = PhysicsModes.Off;
                    objectOnShoulder.GamObject.ThisEnabled = true;
                    objectOnShoulder.GamObject.OwnerEnabled = true;
                    objectOnShoulder.GamObject.Update(elapsedTime);
                }

                //-------------------------------------------------------
                // Detach previous object on shoulder
                //-------------------------------------------------------
                if (this.previousObjectOnShoulder != null)
                {
                    // It has disappeared or changed
                    if (objectOnShoulder == null || objectOnShoulder.GamObject != previousObjectOnShoulder.GamObject)
                    {
                        // Detaches the stored wrapper rather than the new one, because only that
                        // instance is in the locator's list. For example, swapping shoulder
                        // character A for B detaches A's wrapper here and attaches B's below, in
                        // the same update.
                        this.character.SpecialLocators.CharacterOnShoulderLocator.DetachObject(previousObjectOnShoulder);
                    }
                }

                //-------------------------------------------------------
                // Attach new object on shoulder
                //-------------------------------------------------------
                if (objectOnShoulder != null)
                {
                    // Attaches only when the game object changes. When the same character stays,
                    // the stored wrapper is kept, so a later detach still finds it.
                    if (this.previousObjectOnShoulder == null || this.previousObjectOnShoulder.GamObject != objectOnShoulder.GamObject)
                    {
                        this.character.SpecialLocators.CharacterOnShoulderLocator.AttachObject(objectOnShoulder);
                        this.previousObjectOnShoulder = objectOnShoulder;
                    }
                }
                else
                {
                    // The detach block above has already removed any previous wrapper, so clearing
                    // the field here leaves nothing attached.
                    this.previousObjectOnShoulder = null;
                }

                //-------------------------------------------------------
                // Disable objects in inventory which are not on shoulder
                //-------------------------------------------------------
                foreach (GameObject inventoryObject in this.character.gameplayProperties.ObjectsInInventory)
                {
                    // Every entry except the shoulder object gets OwnerEnabled true and
                    // ThisEnabled false, so its own flag alone keeps it off.
                    if (objectOnShoulder == null || inventoryObject != objectOnShoulder.GamObject)
                    {
                        inventoryObject.OwnerEnabled = true;
                        inventoryObject.ThisEnabled = false;
                    }
                }
            }

            internal void OnCharacterEnabledChaged()
            {
                // Only the shoulder object follows the character's enabled state here;
                // ObjectInHand's handler covers the other inventory entries.
                if (this.previousObjectOnShoulder != null)
                {
                    this.previousObjectOnShoulder.GamObject.OwnerEnabled = this.character.Enabled;
                }
            }

            private ObjectOnShoulderAttachable GetObjectOnShoulder()
            {
                // Returns on the first Character found, so items never go on the shoulder and only
                // one character is shown even if several are stored.
                foreach (GameObject inventoryObject in this.character.gameplayProperties.ObjectsInInventory)
                {
                    if (inventoryObject is Character)
                    {
                        return new ObjectOnShoulderAttachable(inventoryObject);
                    }
                }

                return null;
            }

            #endregion Methods 

            #region Nested Classes (1) 

            /// <summary>
            /// Adapter that lets the shoulder locator place a game object; the locator only ever
            /// writes its transformation and never reads it.
            /// </summary>
            private class ObjectOnShoulderAttachable : IPositioned3D
            {
                #region Fields (1) 

                private GameObject gameObject;

                #endregion Fields 

                #region Constructors (1) 

                public ObjectOnShoulderAttachable(GameObject gameObject)
                {
                    this.gameObject = gameObject;
                }
                #endregion Constructors 

                #region Properties (2) 

                public GameObject GamObject
                {
                    get { return gameObject; }
                }

                public Matrix WorldTransformation
                {
                    get
                    {
                        throw new NotSupportedException();
                    }
                    set
                    {
                        // Decomposes the locator's transform and rebuilds it from rotation and
                        // translation only, dropping scale. For example, a bone transform scaled
                        // by 2 still places the carried character at its normal size.
                        Matrix localTransformation = value;
                        Vector3 translation, scale;
                        Quaternion rotation;
                        localTransformation.Decompose(out scale, out rotation, out translation);

                        localTransformation = Matrix.CreateFromQuaternion(rotation);
                        localTransformation.Translation = translation;
                        this.gameObject.WorldTransformation = localTransformation;
                    }
                }

                #endregion Properties 
            }

            #endregion Nested Classes 
        }


        public class PossessedObjects
        {
            #region Constructors (1) 

            internal PossessedObjects(Character character)
            {
            }
            #endregion Constructors 

            #region Methods (1) 

            // Internal Methods (1) 

            internal void OnCharacterEnabledChaged()
            {
            }

            #endregion Methods 
        }


        /// <summary>
        /// Resolves the named locators from the character's attached objects into bone-bound
        /// attachment points; any name missing from the data leaves its property null.
        /// </summary>
        public class CharacterSpecialLocators
        {
            #region Fields (10) 

            private Character character;
            private AttachableLocator faceLocator;
            private AttachableLocator objectInHandLocator;
            private AttachableLocator characterInHandLocator;
            private AttachableLocator throwReleasePointLocator;
            private AttachableLocator characterOnShoulderLocator;
            private AttachableLocator pickUpLowLocation;
            private AttachableLocator pickUpMiddleLocation;
            private AttachableLocator pickUpMiddleHighLocation;
            private AttachableLocator pickUpHighLocation;

            #endregion Fields 

            #region Constructors (1) 

            internal CharacterSpecialLocators(Character character)
            {
                this.character = character;

                // Runs once at construction, so the set of locators is fixed for the character's
                // lifetime.
                this.Initialize();
            }
            #endregion Constructors 

            #region Properties (9) 

            public IAttachableLocator FaceLocator
            {
                get { return this.faceLocator; }
            }

            public IAttachableLocator ObjectInHandLocator
            {
                get { return this.objectInHandLocator; }
            }

            public IAttachableLocator CharacterInHandLocator
            {
                get { return this.characterInHandLocator; }
            }

            public IAttachableLocator ThrowReleasePointLocator
            {
                get { return this.throwReleasePointLocator; }
            }

            public IAttachableLocator CharacterOnShoulderLocator
            {
                get { return this.characterOnShoulderLocator; }
            }

            /// <summary>
            /// The four pick-up locations are exposed only as positions, so callers can read them
            /// but cannot attach objects to them.
            /// </summary>
            public IPositioned3D PickUpLowLocation
            {
                get { return this.pickUpLowLocation; }
            }

            public IPositioned3D PickUpMiddleLocation
            {
                get { return this.pickUpMiddleLocation; }
            }

            public IPositioned3D PickUpMiddleHighLocation
            {
                get { return this.pickUpMiddleHighLocation; }
            }

            public IPositioned3D PickUpHighLocation
            {
                get { return this.pickUpHighLocation; }
            }
            #endregion Properties 

            #region Methods (5) 

            // Private Methods (5) 

            private void Initialize()
            {
                // Each lookup builds a new AttachableLocator, which registers itself with the
                // model scene node.
                this.faceLocator = this.GetLocator("CharacterFaceLocation");
                this.objectInHandLocator = this.GetLocator("CharacterHandLocation");
                this.characterInHandLocator = this.GetLocator("CharacterCharacterInHandLocator");
                this.characterOnShoulderLocator = this.GetLocator("CharacterCharacterOnShoulderLocator");
                this.throwReleasePointLocator = this.GetLocator("ThrowReleaseLocation");

                pickUpLowLocation = GetLocator("PickUpLowLocation");
                pickUpMiddleLocation = GetLocator("PickUpMiddleLocation");
                pickUpMiddleHighLocation = GetLocator("PickUpMiddleHighLocation");
                pickUpHighLocation = GetLocator("PickUpHighLocation");
                
            }

            private AttachableLocator GetLocator(string locatorName)
            {
                // Takes the first attached locator whose name matches exactly, case included;
                // attachments that are not locators are skipped even if their name matches.
                foreach (AttachedObject attachment in this.character.Data.AttachedObjects)
                {
                    if (attachment is AttachedLocator && attachment.Name == locatorName)
                    {
                        return new AttachableLocator(this.character.GraphicalObject.ModelSceneNode, attachment as AttachedLocator);
                    }
                }

                // No match yields null. ObjectInHand.Initialize and UpdateThrowHelperMesh check
                // for that before using the locator.
                return null;
            }

            #endregion Methods 

            #region Nested Classes (1) 

            /// <summary>
            /// Binds to one bone with a fixed offset and forwards every combined transform it
            /// receives to each attached object.
            /// </summary>
            private class AttachableLocator : IAttachable, IAttachableLocator
            {
                #region Fields (3) 

                private BonePose bone;
                private Matrix localTransform;
                /// <summary>
                /// Identity until CombinedTransform is first assigned, so WorldTransformation reads
                /// identity before then.
                /// </summary>
                private Matrix combinedTransform = Matrix.Identity;
                /// <summary>
                /// Objects attached to this locator; AttachObject keeps duplicates out.
                /// </summary>
                private List<IPositioned3D> attachedObjects = new List<IPositioned3D>();

                #endregion Fields 

                #region Constructors (1) 

                public AttachableLocator(ModelSceneNode modelSceneNode, AttachedLocator locator)
                {
                    // Find the bone that this locator is bound to
                    this.bone = modelSceneNode.BonePoses[locator.BoneIndex];
                    // Get the local transform of the bone
                    this.localTransform = locator.Offset;
                    // Mark the model as having attached objects
                    modelSceneNode.AttachedObjects.Add(this);
                }

                #endregion Constructors 

                #region Properties (7) 

                /// <summary>
                /// Gets the body part this object is attached to
                /// </summary>
                public BonePose AttachedBone
                {
                    get
                    {
                        return this.bone;
                    }
                }

                /// <summary>
                /// Gets/sets the current animated world transform of the part this object is
                /// attached to
                /// </summary>
                public Matrix CombinedTransform
                {
                    get
                    {
                        return this.combinedTransform;
                    }
                    set
                    {
                        // Every assignment immediately pushes the new transform to all attached
                        // objects, which makes this setter the trigger that places carried
                        // objects.
                        this.combinedTransform = value;
                        this.UpdateAttachedObjects();
                    }
                }

                /// <summary>
                /// Gets the object's current local transform of the body part
                /// </summary>
                public Matrix LocalTransform
                {
                    get
                    {
                        return this.localTransform;
                    }
                }

                /// <summary>
                /// Gets a value indicating whether this object uses absolute gametime
                /// or the time elapsed since instantiation.
                /// </summary>
                public bool IsAbsolute
                {
                    get
                    {
                        // Always true for these locators.
                        return true;
                    }
                }

                public Matrix WorldTransformation
                {
                    get
                    {
                        // Returns the same matrix as CombinedTransform; writing is not supported
                        // because the bone drives this value.
                        return this.combinedTransform;
                    }
                    set
                    {
                        throw new NotSupportedException();
                    }
                }

                #endregion Properties 

                #region Methods (3) 

                // Public Methods (2) 

                public void AttachObject(IPositioned3D objectToAttach)
                {
                    // Rejects null. Attaching the same instance twice does nothing, so each object
                    // receives each transform only once.
                    if (objectToAttach == null)
                        throw new ArgumentNullException("objectToAttach");

                    if (attachedObjects.Contains(objectToAttach))
                        return;

                    this.attachedObjects.Add(objectToAttach);
                }

                public void DetachObject(IPositioned3D objectToDetach)
                {
                    if (objectToDetach == null)
                        throw new ArgumentNullException("objectToDetach");

                    // Removing an object that is not attached does nothing.
                    this.attachedObjects.Remove(objectToDetach);
                }

                // Private Methods (1) 

                private void UpdateAttachedObjects()
                {
                    // Assigns the same combined transform to each attached object; each wrapper,
                    // such as the shoulder adapter or the hand updater, decides what to do with
                    // it.
                    foreach (IPositioned3D attachedObject in this.attachedObjects)
                    {
                        attachedObject.WorldTransformation = this.combinedTransform;
                    }
                }

                #endregion Methods 
            }

            #endregion Nested Classes 
        }

        /// <summary>
        /// Manages the single object in the character's hand: picking it up, holding it, throwing
        /// or dropping it, giving it away and swapping it with the inventory. The state in
        /// currentState, advanced by Update, decides each frame whether the object follows the
        /// hand, is being aligned for pick-up, or is released.
        /// </summary>
        public class ObjectInHand
        {
            #region Fields (9) 

            private Character character;
            /// <summary>
            /// Pickup and Drop move this out of Standby; UpdateObjectState and Give set it back to
            /// Standby.
            /// </summary>
            private ObjectInHandStates currentState;
            /// <summary>
            /// The object that was in the hand at the end of the last Update; it is compared with
            /// the current object to detect a swap.
            /// </summary>
            private GameObject previousObject;
            /// <summary>
            /// Seconds since the last Pickup; UpdateObjectState advances it only while no cut-scene
            /// is running.
            /// </summary>
            private float timeFromPickup;
            /// <summary>
            /// Set by Drop before a throw; ThrowInitialVelocity scales its direction vector by this
            /// value.
            /// </summary>
            private float throwPower;
            /// <summary>
            /// Found by name in Initialize; comparing their CurrentValue with zero tells when the
            /// pick-up or throw animation has reached its end.
            /// </summary>
            private IFunction pickupEndFunction;
            private IFunction throwEndFunction;
            private ThrowHelperMesh throwHelperMesh;
            /// <summary>
            /// Set each frame only in the states where the object should follow the hand;
            /// ObjectInHandUpdator moves the object only while this still equals Object.
            /// </summary>
            private GameObject objectToBeUpdated;

            #endregion Fields 

            #region Constructors (1) 

            internal ObjectInHand(Character character)
            {
                this.character = character;
                // Starts equal to the current hand object, so the first Update sees no swap.
                this.previousObject = character.GameplayProperties.ObjectInHand;
                Initialize();
            }
            #endregion Constructors 

            #region Properties (5) 

            public GameObject Object
            {
                // The held object is stored in the gameplay properties rather than in this
                // manager.
                get { return character.GameplayProperties.ObjectInHand; }
                private set { character.GameplayProperties.ObjectInHand = value; }
            }

            public string ObjectId
            {
                get
                {
                    // Null when the hand is empty; any held object that is neither a Character nor
                    // an Item throws.
                    if (this.Object == null)
                        return null;

                    if (this.Object is Character)
                        return (this.Object as Character).characterProperties.Id;

                    if (this.Object is Item)
                        return (this.Object as Item).ItemProperties.Id;

                    throw new ApplicationException("Invalid object");
                }
            }

            public bool CanThrowObject
            {
                get
                {
                    if (this.Object == null)
                        return false;

                    // Treats the held object as an IPickableObject and takes the flag from the
                    // object itself.
                    return (this.Object as IPickableObject).CanBeThrown;
                }
            }

            public bool CanBePutIntoInventory
            {
                get
                {
                    if (this.Object == null)
                        return false;

                    // Characters can always be stored; items only when their interaction
                    // properties allow it.
                    if (this.Object is Character)
                        return true;

                    if (this.Object is Item)
                        return (this.Object as Item).ItemProperties.InteractionProperties.CanBeInInventory;

                    throw new ApplicationException("Unexpected object type: " + this.Object.GetType());
                }
            }

            private Matrix CharacterHandTransformation
            {
                get
                {
                    // A held character uses the character-in-hand locator and anything else uses
                    // the ordinary hand locator; GetObjectTransformation places the object
                    // relative to this.
                    if (this.Object != null && this.Object is Character)
                        return this.character.specialLocators.CharacterInHandLocator.WorldTransformation;
                    else
                        return this.character.specialLocators.ObjectInHandLocator.WorldTransformation;
                }
            }

            public ObjectInHandStates CurrentState
            {
                get { return currentState; }
            }

            public bool IsDoingAnObstructiveAction
            {
                get
                {
                    // Any state other than Standby counts as obstructive. So does a pick-up or
                    // throw body animation after the state has returned to Standby, e.g. the last
                    // frames of PickUpLow once the object is already aligned.
                    if (this.currentState != ObjectInHandStates.Standby)
                        return true;

                    if (this.character.animationManager.BodyAnimation == BodyAnimations.PickUpHigh ||
                        this.character.animationManager.BodyAnimation == BodyAnimations.PickUpLow ||
                        this.character.animationManager.BodyAnimation == BodyAnimations.PickUpMiddle ||
                        this.character.animationManager.BodyAnimation == BodyAnimations.PickUpMiddleHigh ||
                        this.character.animationManager.BodyAnimation == BodyAnimations.Throw)
                        return true;

                    return false;
                }
            }

            #endregion Properties 

            #region Methods (17) 

            // Public Methods (7) 

            public virtual void Update(float elapsedTime, GameStateManager gameStateManager)
            {
                // Cleared first, so the hand updater does nothing this frame unless
                // UpdateObjectState chooses to move the object again.
                objectToBeUpdated = null;

                

                // When the hand changed and the old object went into the inventory, it is disabled
                // here; an item that is not allowed in the inventory raises an error instead.
                if (this.Object != this.previousObject && this.character.GameplayProperties.ObjectsInInventory.Contains(this.previousObject))
                {
                    if (this.previousObject is Item && (this.previousObject as Item).ItemProperties.InteractionProperties.CanBeInInventory == false)
                        throw new ApplicationException("The item that is currently in invetory cannot be put into inventory.");
                    
                    this.previousObject.ThisEnabled = false;
                }

                // An item that cannot be picked up must never be held; finding one in the hand is
                // treated as an error.
                if (this.Object != null && this.Object is Item && !(this.Object as Item).ItemProperties.InteractionProperties.CanBePickedUp)
                    throw new ApplicationException("The item that is currently in character's hand cannot be picked up.");

                // A held character is updated here directly, while other objects are updated at
                // the end of UpdateObjectState.
                if (this.Object != null && (this.Object is Character))
                {
                    (this.Object as Character).Update(elapsedTime);
                }

                // The helper mesh runs first using the current object. The state step comes next
                // and may release the object. The hand pose is then chosen for whatever is still
                // in the hand.
                UpdateThrowHelperMesh();
                UpdateObjectState(elapsedTime, gameStateManager.CurrentScene);
                UpdateHandAnimation(gameStateManager);

                // Recorded last, so the next frame compares against whatever object is left after
                // any release.
                this.previousObject = this.Object;
            }

            public void PutBackToInvetory()
            {
                if (this.Object == null)
                    return;

                this.Object.ThisEnabled = false;

                // Added only if missing, so repeated calls do not duplicate the entry.
                if (!character.GameplayProperties.ObjectsInInventory.Contains(this.Object))
                    this.character.GameplayProperties.ObjectsInInventory.Add(this.Object);


                this.Object.ThisEnabled = false;
                // Clears the hand directly and resets previousObject, so the next Update does not
                // treat this as a swap.
                this.character.GameplayProperties.ObjectInHand = null;
                this.previousObject = null;
            }

            public void Pickup(GameObject objectToBePickedUp, Scene scene)
            {
                // All checks run before any change, so a rejected pick-up leaves the scene and the
                // hand as they were. The checks are: busy, null object, object already held, null
                // scene, then the type rules.
                if (this.IsDoingAnObstructiveAction)
                    throw new ApplicationException("The character is currently doing something else.");

                if (objectToBePickedUp == null)
                    throw new ArgumentNullException("objectToBePickedUp");

                if (objectToBePickedUp == this.Object)
                    throw new ApplicationException("The object that is going to be picked up is already in character's hand.");

                if (scene == null)
                    throw new ArgumentNullException("scene");

                //-----------------------
                // Validate argument
                //-----------------------
                if (objectToBePickedUp is Character)
                {
                    if (!(objectToBePickedUp is IPickableObject))
                        throw new ArgumentException("The object to be picked up is a character but doesn't implement IPickableObject interface.");
                }
                else if (objectToBePickedUp is Item)
                {
                    if (!(objectToBePickedUp as Item).ItemProperties.InteractionProperties.CanBePickedUp)
                        throw new ArgumentException("The object to be picked up cannot be picked up.");
                }
                else
                {
                    throw new ApplicationException("Unexpected object type: " + objectToBePickedUp.GetType());
                }

                //------------------------
                // Pick it up
                //------------------------
                this.timeFromPickup = 0.0f;

                // The new object is taken out of the scene before the current one is put away, so
                // a Drop below adds the old object back while the new one is already gone.
                if (objectToBePickedUp is Character)
                    scene.Characters.Remove(objectToBePickedUp as Character);
                else if (objectToBePickedUp is Item)
                    scene.Items.Remove(objectToBePickedUp as Item);
                else
                    throw new ApplicationException("Unexpected object type: " + objectToBePickedUp.GetType());


                objectToBePickedUp.OwnerEnabled = true;

                // The current object is stored if possible; otherwise it is dropped with zero
                // power, which releases it at once where it stands.
                if (Object != null)
                {
                    if (this.CanBePutIntoInventory)
                    {
                        PutBackToInvetory();
                    }
                    else
                    {
                        Drop(scene, 0.0f);
                    }
                    
                }

                Object = objectToBePickedUp;
                this.currentState = ObjectInHandStates.PickingUp;
                // Picks the pick-up animation by height and returns to Stand after one play;
                // UpdateObjectState keeps aligning the handle while that animation lasts.
                this.character.AnimationManager.SetPlayOnceBodyAnimation(GetPickupAnimation(objectToBePickedUp), BodyAnimations.Stand);
            }

            public void Drop(Scene scene, float throwPower)
            {
                if (this.Object == null)
                    return;

                if (scene == null)
                    throw new ArgumentNullException("scene");

                // Zero or negative power releases the object at once, at its current place and
                // with no velocity. Anything above epsilon starts a throw: Drop(scene, 8), for
                // example, plays Throw and releases with speed 8 when UpdateObjectState sees the
                // throw end.
                if (throwPower <= float.Epsilon)
                {
                    // Release Immediately
                    ReleaseObjectToWorld(scene, Vector3.Zero);
                    return;
                }

                this.throwPower = throwPower;
                this.character.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.Throw, BodyAnimations.Stand);
                this.currentState = ObjectInHandStates.Throwing;
            }

            public void PutObjectInHand(GameObject gameObject, Scene scene)
            {
                // Null is allowed; it clears the hand after the current object has been stored or
                // dropped.
                if (gameObject != null && (!(gameObject is IPickableObject)))
                    throw new ArgumentException("The object doesn't implemented IPickableObject interface.", "gameObject");

                // The current object must go somewhere: into the inventory first, otherwise thrown
                // away immediately, otherwise an error.
                if (Object != null)
                {
                    if (CanBePutIntoInventory)
                    {
                        PutBackToInvetory();
                    }
                    else if (CanThrowObject)
                    {
                        Drop(scene, 0.0f);
                    }
                    else
                    {
                        throw new ApplicationException("The object in hand cannot be put into inventory nor can be thrown away!");
                    }
                }

                if (gameObject != null)
                {
                    // Taken out of the inventory and the scene lists, so it is held only in the
                    // hand.
                    character.gameplayProperties.ObjectsInInventory.Remove(gameObject);
                    if (gameObject is Item)
                        scene.Items.Remove(gameObject as Item);
                    else if (gameObject is Character)
                        scene.Characters.Remove(gameObject as Character);
                    else
                        throw new ApplicationException("Unexpected object type: " + gameObject.GetType());

                    Object = gameObject;
                    // Enabled with physics off so it can follow the hand instead of simulating;
                    // currentState is left unchanged.
                    gameObject.ThisEnabled = true;
                    (gameObject as IPickableObject).PhysicsMode = PhysicsModes.Off;
                }
                else
                {
                    Object = null;
                }
            }

            public void Give(Character anotherCharacter, Scene scene)
            {
                if (this.Object == null)
                    throw new ApplicationException("There is no item in the hand of this character to be given to another character.");

                // The object leaves this hand and is held by the other character from now on.
                GameObject objectToBeGiven = this.Object;
                // Clears this hand first, then sets the receiver's hand object and its state to
                // Standby, so on the receiver's next Update the object follows its hand right
                // away.
                this.Object = null;
                anotherCharacter.ObjectInHandManager.Object = objectToBeGiven;
                anotherCharacter.ObjectInHandManager.currentState = ObjectInHandStates.Standby;
            }

            internal void OnCharacterEnabledChaged()
            {
                if (this.Object != null)
                {
                    // Passes the character's enabled state down to the held object and to every
                    // inventory entry through OwnerEnabled, leaving their own ThisEnabled flags
                    // alone.
                    this.Object.OwnerEnabled = this.character.Enabled;
                }


                foreach (GameObject obj in character.GameplayProperties.ObjectsInInventory)
                {
                    obj.OwnerEnabled = this.character.Enabled;
                }
            }

            // Private Methods (10) 

            private void Initialize()
            {
                // Matches names exactly, case included, and keeps the last match of each name
                // because the loop does not stop early; a missing function leaves its field null.
                foreach (KeyValuePair<int, IFunction> item in this.character.ActionManager.Functions)
                {
                    if (item.Value.Name == "PickUpEnd")
                        pickupEndFunction = item.Value;
                    else if (item.Value.Name == "ThrowEnd")
                        throwEndFunction = item.Value;
                }

                // The hand updater rides on the character-in-hand locator but places every held
                // object, not only characters, through CharacterHandTransformation. Without that
                // locator nothing is attached and the updater never runs.
                if (this.character.specialLocators.CharacterInHandLocator != null)
                {
                    this.character.specialLocators.CharacterInHandLocator.AttachObject(new ObjectInHandUpdator(this));
                }
                    
            }

            private void UpdateThrowHelperMesh()
            {
                //-------------------------------------------------
                // Throw helper mesh
                //-------------------------------------------------
                if (CanThrowObject &&
                    this.character.specialLocators.ThrowReleasePointLocator != null &&
                    this.character.gameServices.InputServices.IsKeyDown(GameActionKey.SecondaryItemAction))
                {
                    // Created once and reused; it reads the throw-release locator and the
                    // character's body.
                    if (throwHelperMesh == null)
                        throwHelperMesh = new ThrowHelperMesh(this.character.gameServices.GraphicsServices.SceneManager, this.character.gameServices.PhysicsServices.World, this.character.specialLocators.ThrowReleasePointLocator, this.character.physicalCharacter.RigidBody);

                    this.throwHelperMesh.RenderEnabled = true;
                    // Added to the root scene node only when it has no parent, so holding the key
                    // over several frames adds it only once.
                    if (this.throwHelperMesh.Parent == null)
                    {
                        this.throwHelperMesh.AddToRootSceneNode();
                    }

                    // throwPower is restored right after the velocity is read, so a throw already
                    // under way keeps its own power.
                    float originalThrowPower = this.throwPower;
                    this.throwPower = 10;// NOTE: For some reason ThrowInitialVelocity uses this.throwPower, So I set it to a constant number so that the help mesh don't move.
                    throwHelperMesh.InitialVelocity = ThrowInitialVelocity;
                    this.throwPower = originalThrowPower;

                    // Tracks the held object's body. A held character gets an upward offset of
                    // half its height, e.g. 0.9 for a height of 1.8.
                    throwHelperMesh.RigidBody = (this.Object as IPickableObject).RigidBody;
                    if (this.Object is Character)
                    {
                        Character character = (this.Object as Character);
                        throwHelperMesh.Offset = new Vector3(0, character.characterProperties.PhysicalProperties.Height / 2.0f, 0);
                    }
                    else
                    {
                        throwHelperMesh.Offset = Vector3.Zero;
                    }
                }
                else if (throwHelperMesh != null)
                {
                    throwHelperMesh.RenderEnabled = false;
                    if (this.throwHelperMesh.Parent != null)
                    {
                        this.throwHelperMesh.RemoveFromParent();
                    }
                }
            }

            private void UpdateObjectState(float elapsedTime, Scene scene)
            {
                if (Object == null)
                    return;

                // During a cut-scene the held object is disabled, and both the state steps and the
                // pick-up timer pause.
                if (this.character.animationManager.CutSceneAnimation != null)
                {
                    Object.ThisEnabled = false;
                    return;
                }

                this.timeFromPickup += elapsedTime;

                if (Object is Character)
                {
                    Character characterInHand = Object as Character;
                    // A held character is kept standing unless it is talking.
                    if (characterInHand.AnimationManager.BodyAnimation != BodyAnimations.Talk)
                        characterInHand.AnimationManager.BodyAnimation = BodyAnimations.Stand;
                }

                // Forces both enabled flags back on, since the inventory loop or a cut-scene may
                // have turned them off.
                if (Object.ThisEnabled == false)
                    Object.ThisEnabled = true;

                if (Object.OwnerEnabled == false)
                    Object.OwnerEnabled = true;

                IPickableObject pickableObject = Object as IPickableObject;
                if (pickableObject == null)
                    throw new ApplicationException("The object in hand must implement 'IPickableObject' interface.");
                // Physics stays off for as long as the object is held; ReleaseObjectToWorld turns
                // it back to default.
                pickableObject.PhysicsMode = PhysicsModes.Off;

                switch (this.currentState)
                {
                    case ObjectInHandStates.Standby:
                        // In Standby the object follows the hand this frame.
                        this.objectToBeUpdated = Object;
                        break;

                    case ObjectInHandStates.PickingUp:

                        // While a pick-up animation plays and either PickUpEnd is not yet positive
                        // or less than 0.2 seconds have passed, the pickup handle is re-selected
                        // against the hand. Otherwise the state drops to Standby and the object
                        // starts following the hand. For example, at 0.1 s the handle is still
                        // re-selected even if PickUpEnd is already positive.
                        if (this.CharacterAnimationIsPickup &&
                            (this.pickupEndFunction.CurrentValue <= 0 ||
                             this.timeFromPickup < 0.2f))
                        {
                            pickableObject.SelectBestPickupHandle(this.CharacterHandTransformation);
                        }
                        else
                        {
                            this.currentState = ObjectInHandStates.Standby;
                            this.objectToBeUpdated = Object;
                        }
                        break;
                    case ObjectInHandStates.Throwing:
                        // The object follows the hand until the Throw animation ends or ThrowEnd
                        // turns positive; then it jumps to the release locator and is released
                        // with ThrowInitialVelocity.
                        if (this.character.AnimationManager.BodyAnimation == BodyAnimations.Throw &&
                            this.throwEndFunction.CurrentValue <= 0)
                        {
                            this.objectToBeUpdated = Object;
                        }
                        else
                        {
                            // Placed at the release point before release, so the throw starts
                            // there rather than at the hand.
                            Object.WorldTransformation = this.character.SpecialLocators.ThrowReleasePointLocator.WorldTransformation;
                            ReleaseObjectToWorld(scene, ThrowInitialVelocity);
                            this.currentState = ObjectInHandStates.Standby;
                        }
                        break;
                    // These two states do nothing here.
                    case ObjectInHandStates.PuttingIntoInventory:
                        break;
                    case ObjectInHandStates.GettingFromInventory:
                        break;
                    default:
                        break;
                }

                // Non-character objects are updated here, since held characters were already
                // updated in Update. Object may be null after a throw release, hence the check.
                if (Object != null && !(Object is Character))
                    Object.Update(elapsedTime);
            }

            void UpdateHandAnimation(GameStateManager gameStateManager)
            {
                // An empty hand gives Other and a small object gives HasASmallObjectInHand. A held
                // character gives IsTalkingToCharacterInHand while talking or standing, and
                // HasABigObjectInHand otherwise.
                if (this.Object == null)
                    this.character.AnimationManager.CurrentHandState = HandStates.Other;
                else if (this.Object is Character)
                {
                    if (gameStateManager.StoryManager.IsTalkingToCharacterInHand)
                        this.character.AnimationManager.CurrentHandState = HandStates.IsTalkingToCharacterInHand;
                    else if (this.character.animationManager.BodyAnimation == BodyAnimations.Stand)
                        this.character.AnimationManager.CurrentHandState = HandStates.IsTalkingToCharacterInHand;
                    else
                        this.character.AnimationManager.CurrentHandState = HandStates.HasABigObjectInHand;
                }
                else
                    this.character.AnimationManager.CurrentHandState = HandStates.HasASmallObjectInHand;
            }

            private Matrix GetObjectTransformation(IPickableObject pickableObject)
            {
                // Applying the inverse of the pickup offset and then the hand transform, in XNA's
                // row-vector order, puts the object's pickup point at the hand.
                Matrix objectLocalTransform = Matrix.Invert(pickableObject.PickupOffset) * this.CharacterHandTransformation;
                Matrix objectTransformMatrix = objectLocalTransform;
                Vector3 translation, scale;
                Quaternion rotation;
                // Scale is dropped and only rotation and translation are kept, so the object keeps
                // its own size.
                objectTransformMatrix.Decompose(out scale, out rotation, out translation);

                objectTransformMatrix = Matrix.CreateFromQuaternion(rotation);
                objectTransformMatrix.Translation = translation;

                return objectTransformMatrix;
            }

            private void ReleaseObjectToWorld(Scene scene, Vector3 velocity)
            {
                // Added back to the scene list that matches its type; it keeps its current
                // transformation.
                GameObject currentObject = Object;

                if (currentObject is Item)
                    scene.Items.Add(currentObject as Item);
                else if (currentObject is Character)
                    scene.Characters.Add(currentObject as Character);
                else
                    throw new ApplicationException("Unexpected object type: " + currentObject.GetType());


                IPickableObject pickableObject = currentObject as IPickableObject;

                // Physics goes back to default with the given velocity, which is zero for a plain
                // drop.
                pickableObject.PhysicsMode = PhysicsModes.Default;
                pickableObject.Velocity = velocity;


                // The hand is cleared last; previousObject still refers to the object until the
                // end of Update.
                Object = null;
            }

            private Vector3 ThrowInitialVelocity
            {
                get
                {
                    // Starts from forward (0, 0, 1), tilts it 45 degrees about X to about (0,
                    // 0.707, 0.707), turns it by the body orientation, then rescales it to
                    // throwPower. A power of 10, for example, gives about 7.07 up and 7.07 along
                    // the facing.
                    Vector3 objectVelocity = new Vector3(0, 0, 1);
                    objectVelocity = Vector3.Transform(objectVelocity, Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), -MathHelper.PiOver4));
                    Vector3 v = Vector3.Transform(objectVelocity, this.character.PhysicalCharacter.RigidBody.Orientation);
                    v = Vector3.Normalize(v) * throwPower;

                    return v;
                }
            }

            private bool CharacterAnimationIsPickup
            {
                get
                {
                    // True only for the four pick-up animations; Throw is not included.
                    return this.character.AnimationManager.BodyAnimation == BodyAnimations.PickUpHigh ||
                           this.character.AnimationManager.BodyAnimation == BodyAnimations.PickUpLow ||
                           this.character.AnimationManager.BodyAnimation == BodyAnimations.PickUpMiddle ||
                           this.character.AnimationManager.BodyAnimation == BodyAnimations.PickUpMiddleHigh;
                }
            }

            private BodyAnimations GetPickupAnimation(GameObject objectToBePickedUp)
            {
                Vector3 objectLocation;
                // Characters are measured at their origin, items at their usage position.
                if (objectToBePickedUp is Character)
                    objectLocation = objectToBePickedUp.WorldTransformation.Translation;
                else if(objectToBePickedUp is Item)
                    objectLocation = (objectToBePickedUp as Item).ItemUsagePosition;
                else
                    throw new ApplicationException("Unexpected object type: " + objectToBePickedUp.GetType());

                Vector3 characterLocation = this.character.WorldTransformation.Translation;

                // Only heights are compared: the object's Y against the character's Y plus quarter
                // steps of the character's height. For a character at Y 0 with height 2, an object
                // at Y 0.7 is not below 0.5 but is below 1.0, so PickUpMiddle; an object at Y 1.6
                // passes none of the tests, so PickUpHigh.
                float objectRelativeHeight = objectLocation.Y;

                float characterHeight = this.character.characterProperties.PhysicalProperties.Height;
                if (objectRelativeHeight < characterLocation.Y + characterHeight * 0.25f)
                    return BodyAnimations.PickUpLow;
                else if (objectRelativeHeight < characterLocation.Y + characterHeight * 0.5f)
                    return BodyAnimations.PickUpMiddle;
                else if (objectRelativeHeight < characterLocation.Y + characterHeight * 0.75f)
                    return BodyAnimations.PickUpMiddleHigh;
                else
                    return BodyAnimations.PickUpHigh;
            }

            #endregion Methods 

            #region Nested Classes (1) 

            /// <summary>
            /// Attached to the character-in-hand locator, so each transform the bone pushes becomes
            /// a chance to place the held object.
            /// </summary>
            private class ObjectInHandUpdator : IPositioned3D
            {
                #region Fields (1) 

                private ObjectInHand objectInHand;

                #endregion Fields 

                #region Constructors (1) 

                public ObjectInHandUpdator(ObjectInHand objectInHand)
                {
                    this.objectInHand = objectInHand;
                }
                #endregion Constructors 

                #region Properties (1) 

                public Matrix WorldTransformation
                {
                    get
                    {
                        throw new NotSupportedException();
                    }
                    set
                    {
                        // The pushed value is ignored. The object moves only when
                        // UpdateObjectState chose this same object during the current Update, and
                        // its transform comes from GetObjectTransformation instead.
                        if (this.objectInHand.objectToBeUpdated == null ||
                            this.objectInHand.Object == null ||
                            this.objectInHand.objectToBeUpdated != this.objectInHand.Object)
                            return;

                        Matrix objectTransform = this.objectInHand.GetObjectTransformation(this.objectInHand.Object as IPickableObject);
                        this.objectInHand.Object.WorldTransformation = objectTransform;
                    }
                }

                #endregion Properties 
            }

            #endregion Nested Classes 
        }
        #endregion Nested Classes 
    }
}
