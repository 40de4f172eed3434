/*
 * Represents a world object that a character can pick up, carry, use and save, switching between
 * physics-driven and scene-graph-driven placement. While its physics mode is Default, the rigid
 * body is in the physics world and the base class drives transformation and updates. When the mode
 * is switched Off, the body is removed, the model scene node owns the world transformation, and
 * only the action manager is updated. Hand handles built from the item's data are attached to
 * model bones and keep the combined transform they are given, which becomes the pickup offset.
 * Save data adds the selected handle index and a gameplay-properties child node to the base node.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Services;
using SyroZo.Physics;
using FreedomQuest.Common.SaveLoad;
using System.Globalization;
namespace FreedomQuest.Common.Items
{
    public class Item : PhysicalGameObject, IPickableObject
    {
        public Item(Tools.ContentObjects.GameObjectsPipeline.GameObjectData data, FreedomQuest.Common.Services.GameServices gameServices)
            : base(data, gameServices)
        {
            usagePosition = new ItemUsagePosition(this, data);
            // This needs GraphicalObject as soon as the data holds a hand locator, because the
            // handles are attached to its model bones.
            GetPickupLocators();
            // The handler keeps the rigid body out of the physics world when the item is
            // re-enabled while physics is Off.
            this.EnabledChanged += new EventHandler(OnEnabledChanged);
        }

        public Vector3 ItemUsagePosition
        {
            get { return usagePosition.Position; }
        }

        /// <summary>
        /// Values that are saved for this item during the save/load process.
        /// </summary>
        /// <remarks>
        /// Other properties default to what is written in this object's data file.
        /// </remarks>
        public ItemGameplayProperties GameplayProperties
        {
            get { return gameplayProperties; }
        }

        public SyroZo.ContentObjects.AnimationPipeline.IAnimationController CurrentAnimation
        {
            get
            {
                if (this.GraphicalObject == null)
                {
                    throw new ApplicationException("This item doesn't have a graphical representation.");
                }
                // The getter reads only the first bone's controller, relying on the setter below
                // giving every bone the same one.
                return GraphicalObject.ModelSceneNode.BonePoses[0].CurrentController;
            }
            set
            {
                if (this.GraphicalObject == null)
                {
                    throw new ApplicationException("This item doesn't have a graphical representation.");
                }
                foreach (SyroZo.ContentObjects.AnimationPipeline.BonePose bone in GraphicalObject.ModelSceneNode.BonePoses)
                {
                    bone.CurrentController = value;
                }
            }
        }

        #region IPickableObject Members

        void IPickableObject.SelectBestPickupHandle(Matrix handLocation)
        {
            // Zero handles and one handle both select index 0; with no handles, PickupOffset
            // returns identity instead of indexing.
            if (pickupHandles.Count <= 1)
            {
                currentHandleInex = 0;
            }
            else
            {
                throw new NotSupportedException("Selecting among several pickup handles is not supported.");
            }
        }

        Matrix IPickableObject.PickupOffset
        {
            get 
            {
                // An item without hand locators is held at the hand location itself.
                if (pickupHandles.Count == 0)
                {
                    return Matrix.Identity;
                }
                // HandleOffset is whatever combined transform was last set on this handle through
                // IAttachable.
                return pickupHandles[currentHandleInex].HandleOffset; 
            }
        }

        PhysicsModes IPickableObject.PhysicsMode
        {
            get
            {
                return physicsMode;
            }
            set
            {
                // The mode is stored even when the item is disabled or the mode is unrecognised;
                // the physics world is changed only while the item itself is enabled.
                physicsMode = value;
                if (this.ThisEnabled)
                {
                    switch (physicsMode)
                    {
                        case PhysicsModes.Default:
                            if (rigidBody != null)
                            {
                                if (GraphicalObject != null)
                                {
                                    Vector3 position;
                                    Quaternion orientation;
                                    Vector3 scale;
                                    ((SyroZo.SceneManagement.RenderableNodes.Object3DSceneNode)GraphicalObject.ModelSceneNode).WorldTransformation.Decompose(out scale, out orientation, out position);
                                    rigidBody.Position = position;
                                    rigidBody.Orientation = orientation;
                                }
                                // This check keeps the body from being added twice when Default is
                                // set repeatedly.
                                if (!physicsWorld.RigidBodies.Contains(rigidBody))
                                {
                                    physicsWorld.RigidBodies.Add(rigidBody);
                                }
                                rigidBody.IsAwake = true;
                            }
                            break;
                        case PhysicsModes.Off:
                            if (rigidBody != null)
                            {
                                physicsWorld.RigidBodies.Remove(rigidBody);
                            }
                            break;
                        default:
                            throw new ApplicationException("Unexpected physics mode: " + physicsMode);
                    }
                }
            }
        }

        Vector3 IPickableObject.Velocity
        {
            get
            {
                return rigidBody.LinearVelocity;
            }
            set
            {
                rigidBody.LinearVelocity = value;
            }
        }

        RigidBody IPickableObject.RigidBody
        {
            get 
            {
                return rigidBody;
            }
        }

        #endregion

        const string handleIndexName = "HandleIndex";
        const string gameplayPropertiesNodeName = "GameplayProperties";

        public bool CanBeThrown
        {
            get { return this.ItemProperties.InteractionProperties.CanBeThrown; }
        }

        public override Matrix WorldTransformation
        {
            get
            {
                // With physics Off, the model scene node is the source of placement, so both reads
                // and writes go to it instead of the base class.
                if (physicsMode == PhysicsModes.Off)
                {
                    return ((SyroZo.SceneManagement.RenderableNodes.Object3DSceneNode)GraphicalObject.ModelSceneNode).WorldTransformation;
                }
                return base.WorldTransformation;
            }
            set
            {
                if (physicsMode == PhysicsModes.Off)
                {
                    ((SyroZo.SceneManagement.RenderableNodes.Object3DSceneNode)GraphicalObject.ModelSceneNode).WorldTransformation = value;
                }
                else
                {
                    base.WorldTransformation = value;
                }
            }
        }

        private void OnEnabledChanged(object sender, EventArgs e)
        {
            // Only re-enabling with physics Off needs handling here, because the body must then
            // stay out of the physics world.
            if (this.Enabled)
            {
                if (physicsMode == PhysicsModes.Off)
                {
                    if (rigidBody != null)
                    {
                        physicsWorld.RigidBodies.Remove(rigidBody);
                    }
                }
            }

        }

        protected override void OnUpdate(float elapsedTime)
        {
            if (physicsMode == PhysicsModes.Off)
            {
                // Colliders are used for actions.
                this.ActionManager.Update(elapsedTime);
            }
            else
            {
                base.OnUpdate(elapsedTime);
            }
        }

        public override SaveDataNode GetSaveData()
        {
            SaveDataNode node = base.GetSaveData();
            // These attribute and child node names must match what LoadFromSavedData reads below.
            node.Attributes[entityTypeAttributeName] = "Item";
            node.Attributes[handleIndexName] = currentHandleInex.ToString(CultureInfo.InvariantCulture);

            SaveDataNode gameplayNode = gameplayProperties.GetSaveData();
            gameplayNode.Name = gameplayPropertiesNodeName;
            node.ChildNodes.Add(gameplayNode);

            return node;
        }

        public override void LoadFromSavedData(SaveDataNode saveData)
        {
            base.LoadFromSavedData(saveData);
            // The index is written and parsed with the invariant culture, so saves read back the
            // same on any locale.
            currentHandleInex = int.Parse(saveData.Attributes[handleIndexName], CultureInfo.InvariantCulture);

            SaveDataNode gameplayNode = saveData.ChildNodes[gameplayPropertiesNodeName];
            gameplayProperties.LoadFromSavedData(gameplayNode);
        }

        private void GetPickupLocators()
        {
            // Each data locator named ItemHandLocation becomes one handle, in data order; other
            // attached objects and locators are ignored.
            foreach (Tools.GameTypes.GameObjects.AttachedObjects.AttachedObject obj in Data.AttachedObjects)
            {
                if (obj is Tools.GameTypes.GameObjects.AttachedObjects.AttachedLocator)
                {
                    Tools.GameTypes.GameObjects.AttachedObjects.AttachedLocator locator = (obj as Tools.GameTypes.GameObjects.AttachedObjects.AttachedLocator);
                    if (locator.Name == "ItemHandLocation")
                    {
                        SyroZo.ContentObjects.AnimationPipeline.BonePose bone = GraphicalObject.ModelSceneNode.BonePoses[locator.BoneIndex];
                        AttachedHandle handle = new AttachedHandle(bone, locator.Offset, GraphicalObject.ModelSceneNode);
                        pickupHandles.Add(handle);
                        // The handle is added to the model's attached objects as well as to
                        // pickupHandles. Its HandleOffset stays the all-zero default Matrix until
                        // CombinedTransform is first set.
                        GraphicalObject.ModelSceneNode.AttachedObjects.Add(handle);
                    }
                }
            }
        }


        ItemUsagePosition usagePosition;
        List<AttachedHandle> pickupHandles = new List<AttachedHandle>();
        ItemGameplayProperties gameplayProperties = new ItemGameplayProperties();
        /// <summary>
        /// This is an index into pickupHandles; with no handles it stays 0 and PickupOffset never
        /// uses it for indexing.
        /// </summary>
        int currentHandleInex;
        PhysicsModes physicsMode;

        /// <summary>
        /// Binds a bone and a local offset for the attachment system, and keeps the last combined
        /// transform it receives for use as the item's pickup offset.
        /// </summary>
        class AttachedHandle : SyroZo.ContentObjects.AnimationPipeline.IAttachable
        {
            public AttachedHandle(SyroZo.ContentObjects.AnimationPipeline.BonePose bone, Matrix offset, SyroZo.SceneManagement.RenderableNodes.ModelSceneNode modelSceneNode)
            {
                this.bone = bone;
                this.offset = offset;
                this.modelSceneNode = modelSceneNode;
            }

            private SyroZo.ContentObjects.AnimationPipeline.BonePose bone;
            private Matrix offset;
            private SyroZo.SceneManagement.RenderableNodes.ModelSceneNode modelSceneNode;
            private Matrix combinedMatrix;
            private Matrix handleOffset;

            #region IAttachable Members

            SyroZo.ContentObjects.AnimationPipeline.BonePose SyroZo.ContentObjects.AnimationPipeline.IAttachable.AttachedBone
            {
                get { return bone; }
            }

            Matrix SyroZo.ContentObjects.AnimationPipeline.IAttachable.CombinedTransform
            {
                get
                {
                    return combinedMatrix;
                }
                set
                {
                    combinedMatrix = value;
                    // This copy is what HandleOffset exposes to the item.
                    handleOffset = combinedMatrix;
                }
            }

            Matrix SyroZo.ContentObjects.AnimationPipeline.IAttachable.LocalTransform
            {
                get { return offset; }
            }

            public bool IsAbsolute
            {
                get { return false; }
            }

            #endregion

            public Matrix HandleOffset
            {
                get
                {
                    return handleOffset;
                }
            }
        }
    }
}
