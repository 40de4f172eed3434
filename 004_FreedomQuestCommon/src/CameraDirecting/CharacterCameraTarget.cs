namespace FreedomQuest.Common.CameraDirecting
{
    using Characters;
    using Microsoft.Xna.Framework;
    using SyroZo.SceneManagement.RenderableNodes;
    using SyroZo.Utilities;
    using SyroZo.Utilities.Core;
    using Entities;
    using System;

    /// <summary>Provides camera targets for characters, their bounding volumes and position with offset.</summary>
    public class CharacterCameraTarget : ICameraTarget
    {
        /// <summary>The camera's smooth visual position that delays after the game logic position.</summary>
        private SmoothPosition positionSmoothPosition;

        /// <summary>True if the parameters have been set, otherwise false.</summary>
        private bool isParametersSet;

        /// <summary>True if the camera has been updated before returned with Update(float).</summary>
        private bool isUpdateCalled;

        /// <summary>The bounding volume of objects.</summary>
        private AxisAlignedBoundingBoxVolume boundingVolume = new AxisAlignedBoundingBoxVolume(new BoundingBox());

        /// <summary>The character that should be used as camera target.</summary>
        private Character character;

        /// <summary>The lower y-bound of the character, used by the camera target update method.</summary>
        private float lowerBound;

        /// <summary>The upper y-bound of the character, used by the camera target update method.</summary>
        private float upperBound;

        /// <summary>Initializes a new instance of the CharacterCameraTarget class.</summary>
        /// <param name="character">The character that should be used as camera target.</param>
        /// <param name="lowerBound">The lower bound of the character, used by the camera target update method.</param>
        /// <param name="upperBound">The upper bound of the character, used by the camera target update method.</param>
        /// <exception cref="System.ArgumentException">Thrown if some parameters are invalid, the exception is be descriptive.</exception>
        public CharacterCameraTarget(Character character, float lowerBound, float upperBound)
        {
            // Check so all parameters are valid
            if (upperBound < lowerBound)
            {
                // Equal bounds are allowed and give a box flat in height.
                throw new ArgumentException("Upper bounds must be greater than lower bound.");
            }

            this.character = character;
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;

            // Create the position that should be smoothed
            this.positionSmoothPosition = new SmoothPosition(new RoughPosition(character.GraphicalObject.ModelSceneNode, lowerBound, upperBound));
            // These first values are fixed guesses; Update replaces them with size-based values
            // once the bounding volume has a real extent.
            this.positionSmoothPosition.FollowSpeed = 0.4f;
            this.positionSmoothPosition.MaxDistance = 1f;
            this.positionSmoothPosition.MediumDistance = 0.5f;
            this.positionSmoothPosition.DeadZone = 0.05f;

            // Get the character to the start position, do the first update
            this.positionSmoothPosition.Reset();
            // The first update runs with zero elapsed time so the bounding volume is filled before
            // anyone reads it.
            this.Update(0f);
        }

        /// <summary>Update logic of this frame.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        public void Update(float elapsedTime)
        {
            // Update parameters if we have not yet done so
            if (!this.isParametersSet && this.boundingVolume.Extent > float.Epsilon)
            {
                this.isParametersSet = true;
                this.positionSmoothPosition.MaxDistance = 0.12f + this.boundingVolume.Extent / 2f;
                this.positionSmoothPosition.MediumDistance = 0.06f + this.boundingVolume.Extent / 4f;
                this.positionSmoothPosition.DeadZone = 0.03f + this.boundingVolume.Extent / 40f;
            }

            // Update the smooth position first
            this.positionSmoothPosition.Update(elapsedTime);

            // Get the bounding box of the model
            BoundingBox targetBoundingBox = GetTargetBoundingBox(this.character.GraphicalObject.ModelSceneNode, this.lowerBound, this.upperBound);

            // Use the smooth position as translation for the target bounding box
            Vector3 bcenter = (targetBoundingBox.Min + targetBoundingBox.Max) / 2f;
            // The box is moved to the origin and then to the smoothed position, keeping its size
            // but using the delayed placement.
            targetBoundingBox.Min = targetBoundingBox.Min - bcenter;
            targetBoundingBox.Max = targetBoundingBox.Max - bcenter;
            targetBoundingBox.Min = targetBoundingBox.Min + this.positionSmoothPosition.Position;
            targetBoundingBox.Max = targetBoundingBox.Max + this.positionSmoothPosition.Position;

            // Get the bounding box size
            float size = Vector3.Distance(targetBoundingBox.Min, targetBoundingBox.Max);

            // Set the bounding box at its offset
            Vector3 direction = this.GetObjectFacing(this.character);
            // The box is pushed an eighth of its diagonal forward along the facing, so the target
            // leads slightly into where the character looks.
            direction *= size / 8f;
            targetBoundingBox.Min = targetBoundingBox.Min + direction;
            targetBoundingBox.Max = targetBoundingBox.Max + direction;

            // Use the bounding box as camera target
            this.boundingVolume.BoundingBox = targetBoundingBox;

            // Mark that we have done an update
            this.isUpdateCalled = true;
        }

        #region ICameraTarget

        /// <summary>Gets the bounding volume of the object.</summary>
        public IBoundingVolume BoundingVolume
        {
            get
            {
                // We do not want any zeroish values here
                if (!this.isUpdateCalled)
                {
                    // Reading the volume before any update would return the empty starting box, so
                    // an update with zero elapsed time is forced first.
                    this.Update(0f);
                }

                return this.boundingVolume;
            }
        }
        #endregion

        #region Help Methods

        /// <summary>Get the bounding box that should be used as camera target.</summary>
        /// <param name="model">The model to get the bounding volume from.</param>
        /// <param name="lowerBound">The lower bound of the character, used by the camera target update method.</param>
        /// <param name="upperBound">The upper bound of the character, used by the camera target update method.</param>
        /// <returns>The bounding box that should be used as camera target.</returns>
        /// <remarks>
        /// This method assumes that the <paramref name="model"/> has the facing of positive z direction (0, 0, 1).
        /// </remarks>
        private static BoundingBox GetTargetBoundingBox(ModelSceneNode model, float lowerBound, float upperBound)
        {
            // Check if the model has a usable bounding box
            if (model.BoundingVolume is AxisAlignedBoundingBoxVolume && model.BoundingVolume.Extent > float.Epsilon)
            {
                // Get copy of the bounding box
                BoundingBox targetBoundingBox = (model.BoundingVolume as AxisAlignedBoundingBoxVolume).BoundingBox;

                // Set the bounds of the character
                targetBoundingBox.Min.Y = MathHelper.Lerp(targetBoundingBox.Min.Y, targetBoundingBox.Max.Y, lowerBound);
                // This reads Min.Y after it was already changed above, so the upper bound is taken
                // within the range that starts at the new lower edge; with bounds 0.5 and 1 the
                // result still reaches the top of the model.
                targetBoundingBox.Max.Y = MathHelper.Lerp(targetBoundingBox.Min.Y, targetBoundingBox.Max.Y, upperBound);

                return targetBoundingBox;
            }
            else
            {
                // Get the placed position of the model
                Matrix placement = model.WorldTransformation;

                // Create a very small bounding box at its center
                return new BoundingBox(placement.Translation, model.WorldTransformation.Translation);
            }
        }

        /// <summary>Get the facing of the given game object.</summary>
        /// <param name="gameObject">The object to look up.</param>
        /// <returns>The object's facing as a normalized vector.</returns>
        private Vector3 GetObjectFacing(GameObject gameObject)
        {
            if (gameObject is FreedomQuest.Common.Items.Item)
            {
                // Items are facing all directions at the same time...
                return Vector3.Zero;
            }
            else if (gameObject is FreedomQuest.Common.Characters.Character)
            {
                // Characters are facing one direction
                return Vector3.Normalize(Vector3.Transform(new Vector3(0f, 0f, 1f), (gameObject as FreedomQuest.Common.Characters.Character).PhysicalCharacter.RigidBody.Orientation));
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
            }
        }
        #endregion

        #region Nested Class

        /// <summary>Encapsulates the bounding box of the given character.</summary>
        private class RoughPosition : IPositioned3D
        {
            /// <summary>The model that we want to follow.</summary>
            private ModelSceneNode model;

            /// <summary>The lower y-bound of the character.</summary>
            private float lowerBound;

            /// <summary>The upper y-bound of the character.</summary>
            private float upperBound;

            /// <summary>Initializes a new instance of the RoughPosition class.</summary>
            /// <param name="model">The model to keep track of.</param>
            /// <param name="lowerBound">The lower bound used when applied to the character.</param>
            /// <param name="upperBound">The upper bound used when applied to the character.</param>
            public RoughPosition(ModelSceneNode model, float lowerBound, float upperBound)
            {
                this.model = model;
                this.lowerBound = lowerBound;
                this.upperBound = upperBound;
            }

            /// <summary>Gets or sets the position.</summary>
            public Matrix WorldTransformation
            {
                get
                {
                    // We know the placement given the bounding box
                    BoundingBox box = CharacterCameraTarget.GetTargetBoundingBox(this.model, this.lowerBound, this.upperBound);

                    // Place it at the center of the box
                    Vector3 center = (box.Min + box.Max) / 2f;
                    // Only a translation is returned, so the smoothing follows the box center and
                    // ignores rotation.
                    return Matrix.CreateTranslation(center);
                }

                set
                {
                    // No setting visual camera's position
                    throw new Exception("The method or operation is not implemented.");
                }
            }
        }
        #endregion
    }
}
