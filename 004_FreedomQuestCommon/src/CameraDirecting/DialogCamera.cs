namespace FreedomQuest.Common.CameraDirecting
{
    using Microsoft.Xna.Framework;
    using SyroZo.Utilities;
    using SyroZo.Utilities.Core;
    using Story;
    using System;

    /// <summary>Calculates the positions of the camera for the dialog.</summary>
    internal class DialogCamera : IBasicCamera
    {
        /// <summary>
        /// The minimum distance between each participant factor, which is multiplied with the extent of
        /// both participants to check if they are too close together.
        /// </summary>
        /// <remarks>
        /// The smaller this gets the closer the camera gets and the closer the characters will be before
        /// they are treated as one.
        /// </remarks>
        private const float minDistanceBetweenParticipantsFactor = 1f;

        /// <summary>The story manager that is used to manage the game story.</summary>
        private Story.StoryManager storyManager;

        /// <summary>The speaking object from the previous update.</summary>
        private FreedomQuest.Common.Entities.GameObject previousSpeakingObject;

        /// <summary>The other object from the previous update.</summary>
        private FreedomQuest.Common.Entities.GameObject previousOtherObject;

        /// <summary>The speaking object in this update.</summary>
        private FreedomQuest.Common.Entities.GameObject speakingObject;

        /// <summary>The other object in this update.</summary>
        private FreedomQuest.Common.Entities.GameObject otherObject;

        // Output

        /// <summary>The target to look at.</summary>
        private Vector3 target;

        /// <summary>The position of camera in the previous update.</summary>
        private Vector3 previousPosition = Vector3.Zero;

        /// <summary>The target of camera in the previous update.</summary>
        private Vector3 previousTarget = Vector3.UnitX;

        /// <summary>The minimum distance that the position must move, before the camera is moved.</summary>
        private float positionDeadZone = 0.1f;

        /// <summary>The minimum distance that the target must move, before the camera is moved.</summary>
        private float targetDeadZone = 0.05f;

        // IBasicCamera

        /// <summary>The field of view.</summary>
        private float fieldOfView = MathHelper.Pi / 3f;

        /// <summary>The position.</summary>
        private Vector3 position = Vector3.Zero;

        /// <summary>The normalized up vector.</summary>
        private Vector3 upVector = Vector3.Up;

        #region Constructor
        /// <summary>Initializes a new instance of the DialogCamera class.</summary>
        /// <param name="storyManager">The story manager that is used to manage the game story.</param>
        public DialogCamera(Story.StoryManager storyManager)
        {
            this.storyManager = storyManager;
        }
        #endregion

        #region Methods
        /// <summary>Update logic of this frame.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        public void Update(float elapsedTime)
        {
            // Check what objects the camera is to concentrate towards
            this.UpdateSpeakingCharacters();

            // Calculate the request viewing area
            this.UpdateCamera(elapsedTime);

            // Keep the camera still while the participants are unchanged
            if (this.previousSpeakingObject == this.speakingObject && this.previousOtherObject == this.otherObject)
            {
                // While the speaker and partner stay the same, the freshly computed framing is
                // thrown away, so the camera never moves in the middle of a line of dialog; it
                // only reframes when a participant changes.
                this.position = this.previousPosition;
                this.target = this.previousTarget;
                // Returning here also skips updating the previous values, so they keep holding the
                // framing chosen at the last participant change.
                return;
            }

            // Check if changes are too small to cause any movements in the camera
            if (Vector3.Distance(this.position, this.previousPosition) < this.positionDeadZone)
            {
                // The dead zones are only checked on a participant change; a new framing whose
                // position is closer than 0.1 units to the old one keeps the old position, which
                // avoids a tiny camera jump.
                this.position = this.previousPosition;
            }

            // The target uses a smaller 0.05 unit dead zone than the position, so small shifts of
            // the look-at point are still honoured.
            if (Vector3.Distance(this.target, this.previousTarget) < this.targetDeadZone)
            {
                this.target = this.previousTarget;
            }

            // Prepare for the next frame
            this.previousSpeakingObject = this.speakingObject;
            this.previousOtherObject = this.otherObject;
            this.previousPosition = this.position;
            this.previousTarget = this.target;
        }

        /// <summary>Resets which conversation partners are registered.</summary>
        public void Reset()
        {
            // Clearing both the current and previous participants means the next update always
            // counts as a participant change and reframes the camera.
            this.previousSpeakingObject = this.speakingObject = null;
            this.previousOtherObject = this.otherObject = null;
            this.previousPosition = this.position = Vector3.Zero;
            // The target starts at UnitX, not at zero like the position, so position and target
            // never coincide before the first framing.
            this.previousTarget = this.target = Vector3.UnitX;
        }
        #endregion

        #region IBasicCamera

        /// <summary>Gets the field of view.</summary>
        public float FieldOfView
        {
            get { return this.fieldOfView; }
        }

        /// <summary>Gets the position.</summary>
        public Vector3 Position
        {
            get { return this.position; }
        }

        /// <summary>Gets the target.</summary>
        public Vector3 Target
        {
            get { return this.target; }
        }

        /// <summary>Gets the normalized up vector.</summary>
        public Vector3 UpVector
        {
            get { return this.upVector; }
        }
        #endregion

        #region Help Methods

        /// <summary>Update which speaking objects to focus the more the camera on.</summary>
        private void UpdateSpeakingCharacters()
        {
            // Find out which object is speaking
            switch (this.storyManager.CurrentState)
            {
                case StoryStates.ObstructiveDialog:
                    // Only these two story states are supported; any other state throws, so this
                    // camera must only be updated while a dialog is running.
                    this.speakingObject = this.storyManager.SpeakingObject;
                    break;
                case StoryStates.DialogMultiChoice:
                    // During a multiple choice the player is the one speaking.
                    this.speakingObject = this.storyManager.GameStateManager.CurrentScene.Characters.PlayerCharacter;
                    break;
                default:
                    throw new ApplicationException("Unexpected story state: " + this.storyManager.CurrentState);
            }

            // Check if any of previous objects are better as other object
            if (this.CanBeOtherObject(this.previousSpeakingObject))
            {
                this.otherObject = this.previousSpeakingObject;
                return;
            }

            if (this.CanBeOtherObject(this.previousOtherObject))
            {
                this.otherObject = this.previousOtherObject;
                return;
            }

            // Everything is valid, set other object
            if (this.speakingObject != this.storyManager.GameStateManager.CurrentScene.Characters.PlayerCharacter)
            {
                this.otherObject = this.storyManager.GameStateManager.CurrentScene.Characters.PlayerCharacter;
            }
            else
            {
                this.otherObject = null;
            }
        }

        /// <summary>Check if the given object can be the other object among our talkers.</summary>
        /// <param name="gameObject">The object to check.</param>
        /// <returns>True if the <paramref name="gameObject"/> may be other object, otherwise false.</returns>
        private bool CanBeOtherObject(FreedomQuest.Common.Entities.GameObject gameObject)
        {
            // Check if the object is null
            if (gameObject == null)
            {
                return false;
            }

            // The other object must differ from the speaking object
            if (gameObject == this.speakingObject)
            {
                return false;
            }

            // Check if the speaking object is an item
            if (this.speakingObject is FreedomQuest.Common.Items.Item || !this.speakingObject.ThisEnabled)
            {
                return true;
            }

            // Check so the speaking object is facing the other object
            Vector3 speakingFacing = this.GetObjectFacing(this.speakingObject);
            // This vector is not normalized, so the dot product below is the facing cosine scaled
            // by the distance between the two objects.
            Vector3 objectsDistance = this.GetObjectPosition(gameObject) - this.GetObjectPosition(this.speakingObject);
            
            float cosAngleBetween = Vector3.Dot(speakingFacing, objectsDistance);
            // The 0.1 threshold applies to that scaled value; for example at 2 units apart it
            // needs a cosine above 0.05, so partners directly beside or behind the speaker are
            // rejected.
            if (cosAngleBetween < 0.1f)
            {
                return false;
            }

            return true;
        }

        /// <summary>Update the position of the camera based on the dialog characters.</summary>
        /// <param name="elapsedTime">Seconds elapsed in game time since last frame.</param>
        /// <remarks>Assumes speaking object is the player, if no other dialog characters are set.</remarks>
        private void UpdateCamera(float elapsedTime)
        {
            // Get the character (the player)
            FreedomQuest.Common.Characters.Character character = this.storyManager.GameStateManager.CurrentScene.Characters.PlayerCharacter;

            // Get all the positions
            Vector3 speakingObjectPosition = this.GetObjectPosition(this.speakingObject);
            float speakingObjectExtent = this.GetObjectExtent(this.speakingObject);
            // With no partner the position and extent stay at zero, which the NaN checks below
            // accept.
            Vector3 otherObjectPosition = Vector3.Zero;
            float otherObjectExtent = 0f;
            if (this.otherObject != null)
            {
                otherObjectPosition = this.GetObjectPosition(this.otherObject);
                otherObjectExtent = this.GetObjectExtent(this.otherObject);
            }

            // Check so we did not get into any illegal values
            if (IsNaN(speakingObjectPosition) || float.IsNaN(speakingObjectExtent) || IsNaN(otherObjectPosition) || float.IsNaN(otherObjectExtent))
            {
                return;
            }

            // Participants farther apart than the sum of their extents, times the factor, are
            // framed from behind the speaker; closer ones are treated as one group and framed
            // around their midpoint.
            if (this.otherObject == null || Vector3.Distance(speakingObjectPosition, otherObjectPosition) > (speakingObjectExtent + otherObjectExtent) * minDistanceBetweenParticipantsFactor)
            {
                // Assume multichoice conversation between consequent dialoges
                this.target = speakingObjectPosition;

                // Get the position behind player
                Vector3 speakingObjectFacing = this.GetObjectFacing(this.speakingObject);
                // Items return a zero facing, so the direction from the speaker towards the player
                // is used instead.
                if (speakingObjectFacing == Vector3.Zero)
                {
                    // When the speaker is the player this direction has zero length and
                    // normalizing it yields NaN.
                    speakingObjectFacing = Vector3.Normalize(this.GetObjectPosition(character) - speakingObjectPosition);
                }

                if (this.otherObject == null)
                {
                    otherObjectPosition = this.target + speakingObjectFacing * (speakingObjectExtent * 0.75f);
                }

                // Use the given positions
                this.DecideOnPosition(speakingObjectPosition, otherObjectPosition);
            }
            else
            {
                // Make the camera look in between the tho participants
                this.target = (speakingObjectPosition + otherObjectPosition) / 2f;

                // Spread them out some from the target
                speakingObjectPosition = this.target + Vector3.Normalize(speakingObjectPosition - this.target) * (speakingObjectExtent * 1f);
                // If both participants share a position, normalizing the zero vector yields NaN,
                // which the next check catches.
                otherObjectPosition = this.target + Vector3.Normalize(otherObjectPosition - this.target) * (otherObjectExtent * 1f);

                // Check if any criteria was broken
                if (IsNaN(speakingObjectPosition) || float.IsNaN(speakingObjectExtent) || IsNaN(otherObjectPosition) || float.IsNaN(otherObjectExtent))
                {
                    return;
                }

                // Use the given positions
                this.DecideOnPosition(speakingObjectPosition, otherObjectPosition);
            }
        }

        /// <summary>Check so a vector ins not NaN.</summary>
        /// <param name="vector">Vector to check.</param>
        /// <returns>True if X, Y or Z in <paramref name="vector"/> is NaN, otherwise false.</returns>
        private static bool IsNaN(Vector3 vector)
        {
            return float.IsNaN(vector.X) || float.IsNaN(vector.Y) || float.IsNaN(vector.Z);
        }

        /// <summary>Make a decision about the position based on the tho participants.</summary>
        /// <param name="speakingObjectPosition">The position of the actor, most likely the player.</param>
        /// <param name="otherObjectPosition">Another actor or the player depending on parameter <paramref name="speakingObjectPosition"/>.</param>
        private void DecideOnPosition(Vector3 speakingObjectPosition, Vector3 otherObjectPosition)
        {
            // Get the camera position
            Vector3 cameraPosition = this.storyManager.GameServices.GraphicsServices.SceneManager.PrimaryCamera.Position;

            // Calculate the side of the line on which the camera is currently
            Plane line = new Plane(speakingObjectPosition, otherObjectPosition, speakingObjectPosition + Vector3.Up);
            // The sign of the camera's distance to the plane tells which side the current camera
            // is on, so the new position stays on that side and does not cross the line.
            float distance = Misc.PlanePointDistance(ref line, ref cameraPosition);
            int plane = Math.Sign(distance); // [-1, 1]
            if (plane == 0)
            {
                // A camera exactly on the line has sign zero and is placed on the positive side.
                plane = 1;
            }

            Vector3 sideExtention = Vector3.Normalize(line.Normal) * plane;

            float charactersDistance = Vector3.Distance(speakingObjectPosition, otherObjectPosition);

            // Prepair the position between the two, a bit behind speaking object
            Vector3 middlePosition = (speakingObjectPosition + otherObjectPosition) / 2f; 
            // The camera sits half the participant distance out to the side and an eighth of it
            // above the midpoint; for participants 4 units apart that is 2 units sideways and 0.5
            // up.
            this.position = middlePosition + charactersDistance / 2f * sideExtention + charactersDistance / 8f * Vector3.Up;
        }

        /// <summary>Get the position of the given game object.</summary>
        /// <param name="gameObject">The object to look up.</param>
        /// <returns>The placed position of the object.</returns>
        private Vector3 GetObjectPosition(FreedomQuest.Common.Entities.GameObject gameObject)
        {
            Vector3 position;
            // Items are placed at their usage position, characters at the center of their dialog
            // camera target; any other type throws.
            if (gameObject is FreedomQuest.Common.Items.Item)
            {
                // We know this item
                position = (gameObject as FreedomQuest.Common.Items.Item).ItemUsagePosition;
            }
            else if (gameObject is FreedomQuest.Common.Characters.Character)
            {
                // We know the dialog camera target
                position = (gameObject as FreedomQuest.Common.Characters.Character).DialogCameraTarget.BoundingVolume.Center;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
            }

            // A NaN position falls back to the object's world translation.
            if (IsNaN(position))
            {
                position = gameObject.WorldTransformation.Translation;
            }

            return position;
        }

        /// <summary>Get the facing of the given game object.</summary>
        /// <param name="gameObject">The object to look up.</param>
        /// <returns>The object's facing as a normalized vector.</returns>
        private Vector3 GetObjectFacing(FreedomQuest.Common.Entities.GameObject gameObject)
        {
            // Items have no facing and return zero, which callers have to handle.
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

        /// <summary>Get the extent of of the given game object.</summary>
        /// <param name="gameObject">The object to look up.</param>
        /// <returns>The extent/size of the object, the extent is a number above zero.</returns>
        private float GetObjectExtent(FreedomQuest.Common.Entities.GameObject gameObject)
        {
            // Get extent
            float extent = 0f;
            // An item without a graphical object keeps an extent of zero until the fallback below.
            if (gameObject is FreedomQuest.Common.Items.Item)
            {
                // We know the extent given the item's graphical object
                if (gameObject.GraphicalObject != null)
                {
                    extent = (gameObject.GraphicalObject.ModelSceneNode as SyroZo.SceneManagement.SceneNode).BoundingVolume.Extent;
                }
            }
            else if (gameObject is FreedomQuest.Common.Characters.Character)
            {
                // We know the extent given the character's 'dialog camera target'
                extent = (gameObject as FreedomQuest.Common.Characters.Character).DialogCameraTarget.BoundingVolume.Extent;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
            }

            // Here we need to make sure the value is not zero
            if (extent == 0f)
            {
                extent = 1f;
            }

            // No not-numbers here
            if (float.IsNaN(extent))
            {
                extent = 1f;
            }

            return extent;
        }
        #endregion
    }
}
