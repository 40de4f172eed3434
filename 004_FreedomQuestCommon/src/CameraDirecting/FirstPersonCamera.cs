/*
 * Places a camera at a face locator on a character's animated model. The constructor runs
 * Initialize, which takes the first attached object in the creation data named
 * "CharacterFaceLocation". It pairs that object with the bone pose at its bone index in a private
 * Attachable and adds it to the model scene node's attached objects. If no entry has that name,
 * headLocator stays null. Position, Target and UpVector are derived on every read from the
 * combined transform last stored in that attachable; the camera itself never writes it.
 */
using FreedomQuest.Common.Characters;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using SyroZo.ContentObjects.AnimationPipeline;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameObjects.AttachedObjects;

namespace FreedomQuest.Common.CameraDirecting
{
    public enum CameraEffect
    {
        Normal,
        EarthQuake,
        Hazy,
        HandyCam
    }

    /// <summary>
    /// Implements the first person camera
    /// </summary>
    public class FirstPersonCamera : IBasicCamera
    {
        private Character character;
        private GameObjectData creationData;

        private IAttachable headLocator;

        /// <summary>
        /// π/4 divided by 0.75: about 0.785 / 0.75 ≈ 1.047 radians, i.e. 60 degrees; the setter
        /// replaces it freely.
        /// </summary>
        private float fieldOfView = MathHelper.PiOver4 / 0.75f;

        public FirstPersonCamera(Character character, GameObjectData creationData)
        {
            this.character = character;
            this.creationData = creationData;
            Initialize();
        }

        /// <summary>
        /// Adapter that ties the locator to its bone: it reports the locator's Offset as its local
        /// transform, is always absolute, and simply stores whatever combined transform is
        /// assigned.
        /// </summary>
        private class Attachable : IAttachable
        {
            private BonePose bone;
            private AttachedLocator locator;

            private Matrix combinedTransform;

            public Attachable(BonePose bone, AttachedLocator locator)
            {
                this.bone = bone;
                this.locator = locator;
            }

            #region Implementation of IAttachable
            BonePose IAttachable.AttachedBone
            {
                get { return bone; }
            }
            Matrix IAttachable.CombinedTransform
            {
                get
                {
                    return combinedTransform;
                }
                set
                {
                    combinedTransform = value;
                }
            }
            Matrix IAttachable.LocalTransform
            {
                get { return locator.Offset; }
            }
            public bool IsAbsolute
            {
                get { return true; }
            }
            #endregion
        }

        #region IBasicCamera Members

        public Vector3 Position
        {
            get { return headLocator.CombinedTransform.Translation; }
        }

        public Vector3 Target
        {
            // The view direction is the transform's local Right axis; TransformNormal ignores
            // translation, so at (0, 1.7, 0) with no rotation the target is (1, 1.7, 0).
            get { return Position + Vector3.TransformNormal(Vector3.Right, headLocator.CombinedTransform); }
        }

        public Vector3 UpVector
        {
            get { return Vector3.TransformNormal(Vector3.Up, headLocator.CombinedTransform); }
        }

        public float FieldOfView
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }
        #endregion

        private void Initialize()
        {
            foreach (var attachedObject in creationData.AttachedObjects)
            {
                if (attachedObject.Name == "CharacterFaceLocation")
                {
                    headLocator = new FirstPersonCamera.Attachable(character.GraphicalObject.ModelSceneNode.BonePoses[attachedObject.BoneIndex], attachedObject as AttachedLocator);
                    character.GraphicalObject.ModelSceneNode.AttachedObjects.Add(headLocator);
                    break;
                }
            }
        }
    }
}
