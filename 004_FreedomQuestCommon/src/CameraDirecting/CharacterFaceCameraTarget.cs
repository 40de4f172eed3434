namespace FreedomQuest.Common.CameraDirecting
{
    using System;
    using Microsoft.Xna.Framework;
    using SyroZo.ContentObjects.AnimationPipeline;
    using SyroZo.SceneManagement.RenderableNodes;
    using SyroZo.Utilities;
    using SyroZo.Utilities.Core;
    using Tools.ContentObjects.GameObjectsPipeline;
    using Tools.GameTypes.GameObjects.AttachedObjects;

    /// <summary>
    /// Gets the character's face as a camera target.
    /// </summary>
    public class CharacterFaceCameraTarget : ICameraTarget
    {
        /// <summary>
        /// The creation data is read only once, by Initialize, to find the face locator. The model
        /// node is read on every Update.
        /// </summary>
        private GameObjectData characterCreationData;
        private ModelSceneNode modelSceneNode;
        private float radius;
        private bool updated;

        private AttachedHandle characterFace;
        private SmoothPosition positionSmoothPosition;
        private AxisAlignedBoundingBoxVolume boundingVolume =
            new AxisAlignedBoundingBoxVolume(default(BoundingBox));

        /// <summary>
        /// Initializes a new instance of the <see cref="CharacterFaceCameraTarget"/> class.
        /// </summary>
        /// <param name="characterCreationData">The character creation data.</param>
        /// <param name="modelSceneNode">The model scene node.</param>
        /// <param name="radius">The radius.</param>
        public CharacterFaceCameraTarget(
            GameObjectData characterCreationData,
            ModelSceneNode modelSceneNode,
            float radius)
        {
            this.characterCreationData = characterCreationData;
            this.modelSceneNode = modelSceneNode;
            this.radius = radius;

            // Runs after the fields are set, because locating the face needs both the creation
            // data and the model node.
            this.Initialize();
        }

        /// <summary>
        /// Updates the specified elpased time.
        /// </summary>
        /// <param name="elpasedTime">The elpased time.</param>
        public void Update(float elpasedTime)
        {
            // Without a face locator there is no smoother, so the bounding volume keeps whatever
            // box it last held.
            if (this.positionSmoothPosition == null)
            {
                return;
            }

            this.positionSmoothPosition.Update(elpasedTime);

            // Update the bounding volume.
            Vector3 target = this.positionSmoothPosition.Position;
            // A node that is not nested at least two levels deep falls back to its own world
            // translation instead of the smoothed face position.
            if (this.modelSceneNode.Parent == null ||
                this.modelSceneNode.Parent.Parent == null)
            {
                target = this.modelSceneNode.WorldTransformation.Translation;
            }

            // The target sits at the centre of a cube whose sides are twice the radius. A radius
            // of 0.5 at (0, 1, 0) gives a box from (-0.5, 0.5, -0.5) to (0.5, 1.5, 0.5).
            var boundingBox = new BoundingBox(target - new Vector3(this.radius), target + new Vector3(this.radius));

            this.boundingVolume.BoundingBox = boundingBox;
            this.updated = true;
        }

        /// <summary>
        /// Gets the bounding volume that represents the target.
        /// </summary>
        /// <value>The bounding volume.</value>
        public IBoundingVolume BoundingVolume
        {
            get
            {
                // Reading the volume before any Update runs one zero-length update, so the box is
                // never the empty default.
                if (!this.updated)
                {
                    this.Update(0);
                }

                return this.boundingVolume;
            }
        }

        /// <summary>
        /// Initializes the smooth positioning.
        /// </summary>
        private void Initialize()
        {
            // Locate the face's bone.
            AttachedLocator characterFaceLocator = this.GetCharacterFaceLocator();

            // No locator means no handle and no smoother, so Update does nothing from then on.
            if (characterFaceLocator == null)
            {
                return;
            }

            // Pairs the face bone's pose with the locator's offset matrix, which is then exposed
            // as the local transform.
            this.characterFace = new AttachedHandle(
                this.modelSceneNode.BonePoses[characterFaceLocator.BoneIndex],
                characterFaceLocator.Offset);

            // Attaching the handle lets the scene node write its CombinedTransform, which is where
            // the face location gets refreshed.
            this.modelSceneNode.AttachedObjects.Add(this.characterFace);

            this.positionSmoothPosition = new SmoothPosition(this.characterFace);
            // These distances are in world units. They shape how loosely the camera target trails
            // the face.
            this.positionSmoothPosition.FollowSpeed = 0.3f;
            this.positionSmoothPosition.MaxDistance = 1.5f;
            this.positionSmoothPosition.MediumDistance = 0.7f;
            this.positionSmoothPosition.DeadZone = 0.2f;
            // Reset is called after the tuning values are set, so the smoother starts from the
            // face's current position.
            this.positionSmoothPosition.Reset();
        }

        /// <summary>
        /// Gets the character's face locator.
        /// </summary>
        /// <returns>The face locator, or null if none is found.</returns>
        private AttachedLocator GetCharacterFaceLocator()
        {
            // Returns the first locator with the matching name. Any later duplicates are ignored.
            foreach (AttachedObject attachedObject in this.characterCreationData.AttachedObjects)
            {
                if (attachedObject is AttachedLocator)
                {
                    var attachedLocator = attachedObject as AttachedLocator;
                    if (attachedLocator.Name == "CharacterFaceLocation")
                    {
                        return attachedLocator;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An object that can be attached to objects.
        /// </summary>
        private class AttachedHandle : IAttachable, IPositioned3D
        {
            /// <summary>
            /// The attached bone.
            /// </summary>
            private BonePose bone;

            /// <summary>
            /// The offset from the attached bone.
            /// </summary>
            private Matrix offset;

            /// <summary>
            /// Contains the location where the face is located.
            /// </summary>
            private Vector3 faceLocation;

            private Matrix combinedMatrix;

            /// <summary>
            /// Initializes a new instance of the <see cref="AttachedHandle"/> class.
            /// </summary>
            /// <param name="bone">The bone.</param>
            /// <param name="offset">The offset.</param>
            public AttachedHandle(BonePose bone, Matrix offset)
            {
                this.bone = bone;
                this.offset = offset;
            }

            /// <summary>
            /// Gets the face location.
            /// </summary>
            /// <value>The face location.</value>
            public Vector3 FaceLocation
            {
                get { return this.faceLocation; }
            }

            /// <summary>
            /// Gets the combined transform.
            /// </summary>
            /// <value>The combined transform.</value>
            Matrix IAttachable.CombinedTransform
            {
                get
                {
                    return this.combinedMatrix;
                }

                set
                {
                    this.combinedMatrix = value;
                    // The face location is cached from the translation of every transform the
                    // scene assigns, and WorldTransformation is built from it.
                    this.faceLocation = this.combinedMatrix.Translation;
                }
            }

            /// <summary>
            /// Gets the local transform.
            /// </summary>
            /// <value>The local transform.</value>
            Matrix IAttachable.LocalTransform
            {
                get
                {
                    return this.offset;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is absolute.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is absolute; otherwise, <c>false</c>.
            /// </value>
            public bool IsAbsolute
            {
                get
                {
                    // Always reports as absolute.
                    return true;
                }
            }

            /// <summary>
            /// Gets the world transformation.
            /// </summary>
            /// <value>The world transformation.</value>
            Matrix IPositioned3D.WorldTransformation
            {
                get
                {
                    return Matrix.CreateTranslation(this.faceLocation);
                }

                set
                {
                    // The position is driven only by the attached bone, so setting it directly is
                    // rejected.
                    throw new NotSupportedException();
                }
            }

            /// <summary>
            /// Gets the attached bone.
            /// </summary>
            /// <value>The attached bone.</value>
            BonePose IAttachable.AttachedBone
            {
                get { return this.bone; }
            }
        }
    }
}
