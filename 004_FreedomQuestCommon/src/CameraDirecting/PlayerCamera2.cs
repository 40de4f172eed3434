/*
 * Places an orbiting third-person camera around the character's camera target each frame, and
 * pulls it in when scenery blocks the view. Pan stores a turn rate. Update then runs four steps in
 * a fixed order: size parameters from the target's bounding volume, rotate and clamp the stored
 * offset, add the offset to the target, and cast rays between eye and target to move the camera in
 * front of any hit. The offset persists between frames, so the orbit builds up from one frame to
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FreedomQuest.Common.Characters;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using SyroZo.Physics;
using SyroZo.Physics.RayCasting;
using FreedomQuest.Common.Entities;

namespace FreedomQuest.Common.CameraDirecting
{
    // A 3rd person, over-the-shoulder camera
    class PlayerCamera2 : IBasicCamera
    {
        public PlayerCamera2(Character character, World physicsWorld)
        {
            this.character = character;
            this.physicsWorld = physicsWorld;
            // The player's own rigid body goes into the list handed to every ray cast in
            // CheckForVisiblity, so the character itself is not counted as blocking the view.
            exceptions.Add(character.PhysicalCharacter.RigidBody);
        }
        #region IBasicCamera Members

        public void Pan(Vector2 value)
        {
            // The value is kept until the next call and multiplied by elapsed time in
            // UpdateCamera, so it acts as a turning rate rather than a one-off angle.
            panValue = value;
        }

        public void Reset()
        {
            // No need to reset anything
        }

        public void Update(float elapsedTime)
        {
            // Order matters: UpdateCamera needs this frame's recommendedDistance and vertical
            // limits, the world position needs the new target and offset, and the visibility check
            // needs the final position.
            UpdateParameters();
            UpdateCamera(elapsedTime);
            UpdateWorldPositions();
            CheckForVisiblity();
        }

        public float FieldOfView
        {
            get { return (float)(Math.PI / 3); }
        }

        public Vector3 Position
        {
            get { return position; }
        }

        public Vector3 Target
        {
            get { return target; }
        }

        public Vector3 UpVector
        {
            get { return Vector3.Up; }
        }

        #endregion

        private void UpdateParameters()
        {
            target = character.PlayerCameraTarget.BoundingVolume.Center;
            IBoundingVolume bV = character.PlayerCameraTarget.BoundingVolume;

            // A degenerate bounding volume would give a zero orbit distance, so the distance falls
            // back to one unit.
            if (bV.Extent <= float.Epsilon)
            {
                recommendedDistance = 1.0f;
            }
            else
            {
                recommendedDistance = bV.Extent;
            }
            // Every limit scales with the orbit distance. For an extent of 2 and a height of 1.8
            // this gives a radius of 0.2, a safe distance of about 0.29, and a vertical range of
            // -0.45 to 1.
            cameraVisiblitySphereRadius = recommendedDistance / 10.0f;
            cameraMinSafeDistance = recommendedDistance / 7.0f;
            minVerticalOffset = -character.CharacterProperties.PhysicalProperties.Height / 4.0f;
            maxVerticalOffset = recommendedDistance / 2.0f;
        }

        private void UpdateCamera(float elapsedTime)
        {
            // This yaws about world up. For example, a full pan of 1 at 3.0 radians per second
            // over 0.02 seconds turns the camera 0.06 radians.
            float horizontalMovement = panValue.X * horizontalMovementSpeed * elapsedTime;
            Matrix rotationMatrixHor = Matrix.CreateRotationY(horizontalMovement);
            positionOffset = Vector3.TransformNormal(positionOffset, rotationMatrixHor);

            float verticalMovement = panValue.Y * verticalMovementSpeed * elapsedTime;
            // Vertical pan tilts about the camera's horizontal axis, perpendicular to the current
            // offset, so the tilt follows the camera wherever it has orbited.
            Vector3 rotationAxis = Vector3.Normalize(Vector3.Cross(Vector3.Up, positionOffset));
            Matrix rotationMatrixVer = Matrix.CreateFromAxisAngle(rotationAxis, verticalMovement);
            positionOffset = Vector3.TransformNormal(positionOffset, rotationMatrixVer);

            // Rescaling to the orbit distance before the height clamp also picks up any change in
            // recommendedDistance made by UpdateParameters this frame.
            positionOffset = Vector3.Normalize(positionOffset) * recommendedDistance;
            positionOffset.Y = MathHelper.Clamp(positionOffset.Y, minVerticalOffset, maxVerticalOffset);

            // Recalculate actual position offset limited in 
            positionOffset = Vector3.Normalize(positionOffset) * recommendedDistance;
        }

        private void UpdateWorldPositions()
        {
            position = target + positionOffset;
        }

        private void CheckForVisiblity()
        {
            Vector3 currentTarget = Target;

            // Rays are cast in both directions and the hit nearest the target is kept below;
            // either result may be null when nothing is hit.
            LimitedRay rayEyeTarget = new LimitedRay(position, currentTarget);
            RayCastResult rayTargetEye1 = physicsWorld.GetRayCastResult(rayEyeTarget, exceptions);

            LimitedRay rayTargetEye = new LimitedRay(currentTarget, position);
            RayCastResult rayTargetEye2 = physicsWorld.GetRayCastResult(rayTargetEye, exceptions);

            RayCastResult rayHit = null;

            // Choose the one closer to the target if two are available. Shoot from target to each result
            if (rayTargetEye1 != null)
            {
                rayHit = rayTargetEye1;
            }
            if (rayTargetEye2 != null)
            {
                if (rayHit == null)
                {
                    rayHit = rayTargetEye2;
                }
                else
                {
                    if (Vector3.Distance(currentTarget, rayTargetEye2.Position) < Vector3.Distance(currentTarget, rayHit.Position))
                    {
                        rayHit = rayTargetEye2;
                    }
                }
            }

            if (rayHit != null)
            {
                // Something is blocking the camera, we need to reposition and zoom in
                float distance = Vector3.Distance(rayHit.Position, currentTarget);
                Vector3 invertedDirection = Vector3.Normalize(currentTarget - position);
                // The camera is placed at the hit point and moved toward the target by the
                // visibility radius, but never past the point cameraMinSafeDistance from the hit's
                // distance. For example, a radius of 0.2, a safe distance of 0.3 and a hit 0.4
                // from the target move it only 0.1.
                float magnitude = MathHelper.Clamp(cameraVisiblitySphereRadius, 0.0f, (distance - cameraMinSafeDistance));
                invertedDirection *= magnitude;

                position = rayHit.Position + invertedDirection;
            }
        }

        private Vector2 panValue;

        private Character character;

        private Vector3 position, target;

        private List<RigidBody> exceptions = new List<RigidBody>();
        private World physicsWorld;
        /// <summary>
        /// These are initial values only; UpdateParameters recomputes both from the target's extent
        /// on every Update.
        /// </summary>
        private float cameraVisiblitySphereRadius = 0.2f; // The camera will occupy a sphere around the interception point with this radius.
        private float cameraMinSafeDistance = 0.3f; // The camera will always stay atleast 0.3 unit away from any interception point.
        private float minVerticalOffset, maxVerticalOffset;

        /// <summary>
        /// This starting offset sits behind and above the target; its length is reset to
        /// recommendedDistance on the first update.
        /// </summary>
        private Vector3 positionOffset = new Vector3(0, 1, 2);
        private float recommendedDistance = 1;

        
        const float verticalMovementSpeed = 4.5f;
        const float horizontalMovementSpeed = 3.0f;
    }
}
