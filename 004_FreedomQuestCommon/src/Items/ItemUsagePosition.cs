/*
 * Supplies a world-space point where an item is used. When the item's definition has a locator
 * named "ItemUsageLocation", the instance adds itself to the model scene node's attached objects
 * and keeps the translation of each CombinedTransform value assigned through IAttachable as the
 * usage point. Until such a value arrives, or when there is no locator, Position falls back to the
 * model's bounding-volume center or to the item's own world translation.
 */
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.AttachedObjects;

namespace FreedomQuest.Common.Items
{
    internal class ItemUsagePosition : IAttachable
    {
        private Item item;
        private AttachedLocator usageLocator;
        private BonePose bonePose;
        private Vector3? usageLocatorPosition;

        public ItemUsagePosition(Item item, GameObjectData data)
        {
            this.item = item;
            usageLocator = GetUsageLocator(data);
            // Registration only happens when a locator is found, so without one nothing assigns
            // CombinedTransform and Position always uses the fallbacks below.
            if (usageLocator != null)
            {
                bonePose = item.GraphicalObject.ModelSceneNode.BonePoses[usageLocator.BoneIndex];
                item.GraphicalObject.ModelSceneNode.AttachedObjects.Add(this);
            }
        }

        public Vector3 Position
        {
            get 
            {
                // If we have a usage location - return it.
                if (usageLocatorPosition != null)
                    return usageLocatorPosition.Value;

                // Check what is the best position to return when we don't have a usage locator, but we have an object
                if (item.GraphicalObject == null)
                {
                    // Return the translation of the item itself - it doesn't have a graphical model.
                    return item.WorldTransformation.Translation;
                }
                else
                {
                    // A bounding volume whose extent is at most float.Epsilon has no usable
                    // center, so the item's own translation is returned instead.
                    if (item.GraphicalObject.ModelSceneNode.BoundingVolume.Extent <= float.Epsilon)
                        return item.WorldTransformation.Translation;
                    else
                        return item.GraphicalObject.ModelSceneNode.BoundingVolume.Center;
                }
            }
        }

        #region IAttachable Members

        BonePose IAttachable.AttachedBone
        {
            get { return item.GraphicalObject.ModelSceneNode.BonePoses[usageLocator.BoneIndex]; }
        }

        Matrix IAttachable.CombinedTransform
        {
            get
            {
                // Returns identity until a transform has been assigned; afterward only the stored
                // translation survives, so any rotation or scale in the assigned matrix is
                // dropped.
                if (!usageLocatorPosition.HasValue)
                    return Matrix.Identity;
                return Matrix.CreateTranslation(usageLocatorPosition.Value);
            }
            set
            {
                usageLocatorPosition = value.Translation;
            }
        }

        Matrix IAttachable.LocalTransform
        {
            get { return usageLocator.Offset; }
        }

        public bool IsAbsolute
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Scans the definition's attached objects in order and returns the first locator named
        /// "ItemUsageLocation", or null when none matches.
        /// </summary>
        private AttachedLocator GetUsageLocator(GameObjectData data)
        {
            foreach (AttachedObject attachedObject in data.AttachedObjects)
            {
                if (attachedObject is AttachedLocator && (attachedObject as AttachedLocator).Name == "ItemUsageLocation")
                    return (attachedObject as AttachedLocator);
            }
            return null;
        }
    }
}
