/*
 * Steers a physics-driven character toward a target transform and picks its body animation.
 * CharacterGroundSensor tracks, frame by frame, whether the body rests on a ground rigid body and
 * how long it has been airborne. Each AICharacterController.Update first advances that sensor,
 * then computes the horizontal offset and yaw toward the target given to SetMovementTarget, and
 * finally writes MovementVector, orientation and animation. Landing, jump animations and air time
 * take precedence over walking and turning, ending the frame early.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Characters.AnimationManagement;
using SyroZo.Physics;

namespace FreedomQuest.Common.Navigation
{
    internal class CharacterGroundSensor
    {
        private Character character;
        private float midAirDuration;
        private float midAirDurationBeforeLanding;

        private bool groundedOnPreviousFrame = true; // Starting on the ground
        private Vector3 previousFrameVelocity = Vector3.Zero;

        private Stack<Vector3> velocityStack = new Stack<Vector3>();
        private CharacterGroundState currentState = CharacterGroundState.OnTheGround;
        private Vector3 landingVelocity = Vector3.Zero;

        public CharacterGroundSensor(Character character)
        {
            this.character = character;
        }

        public void Update(float elapsedTime)
        {
            if (character.PhysicalCharacter.GroundRigidBody == null)
            {
                // If we're in the air
                midAirDuration += elapsedTime;
                // One airborne frame leaves the state unchanged; only a second consecutive frame
                // without a ground body switches to InMidAir, so a single-frame loss of ground
                // contact is not treated as a fall.
                if (!groundedOnPreviousFrame)
                    currentState = CharacterGroundState.InMidAir;
                groundedOnPreviousFrame = false;
            }
            else // If we're on the ground
            {
                // On the first grounded frame after being airborne, the last airborne velocity and
                // the total air time are stored, but currentState keeps its old value until the
                // next grounded frame sets OnTheGround. For example, 0.4 s in the air gives
                // MidAirDurationBeforeLanding 0.4 one frame before the state turns OnTheGround.
                if (!groundedOnPreviousFrame)
                {
                    // In the previous frame we were not in the ground
                    landingVelocity = previousFrameVelocity;
                    midAirDurationBeforeLanding = midAirDuration;
                }
                else
                {
                    // In the previous frame we were also in the ground
                    currentState = CharacterGroundState.OnTheGround;
                }
                midAirDuration = 0;
                groundedOnPreviousFrame = true;
            }
            previousFrameVelocity = character.PhysicalCharacter.RigidBody.LinearVelocity;
        }

        public CharacterGroundState CurrentState
        {
            get { return currentState; }
        }

        public Vector3 LandingVelocity
        {
            get { return landingVelocity; }
        }

        public float MidAirDuration
        {
            get { return midAirDuration; }
        }

        public float MidAirDurationBeforeLanding
        {
            get { return midAirDurationBeforeLanding; }
        }

        public enum CharacterGroundState
        {
            Jumping,
            InMidAir,
            Landing,
            OnTheGround
        }
    }

    public class AICharacterController
    {
        public const float distanceEpsilon = 0.05f;
        private const float acceleration = 25.0f;
        private const float MaxAllowedFacingDifference = 45.0f * MathHelper.Pi / 180f;
        /// <summary>
        /// Turn-rate cap in radians per second, 126 degrees; at an elapsedTime of 1/60 s one frame
        /// may turn at most 2.1 degrees, about 0.0367 radians.
        /// </summary>
        private const float maxRotationInSecond = 126 * MathHelper.Pi / 180f;

        private Character character;
        private Matrix targetTransformation;
        private float neededRotation;
        private Vector3 neededMovement;
        /// <summary>
        /// Set once the character is within distanceEpsilon of the target horizontally; only
        /// SetMovementTarget with a different matrix clears it, so drifting away later does not
        /// reset it.
        /// </summary>
        private bool isReachedTarget;
        private CharacterGroundSensor.CharacterGroundState previousGroundState = CharacterGroundSensor.CharacterGroundState.OnTheGround;
        private CharacterGroundSensor groundState;

        public AICharacterController(Character character)
        {
            this.character = character;
            groundState = new CharacterGroundSensor(character);
        }

        #region AI

        /// <summary>
        /// Assigning an equal matrix again is ignored, so calling this every frame with an
        /// unchanged target keeps isReachedTarget as it is.
        /// </summary>
        public void SetMovementTarget(Matrix targetTransformation)
        {
            if (this.targetTransformation == targetTransformation)
                return;
            isReachedTarget = false;
            this.targetTransformation = targetTransformation;
        }

        /// <summary>
        /// Stop the character action (standing).
        /// </summary>
        public void Stop()
        {
            // Zeroes the commanded movement and the current velocity and shows Stand; the target
            // and isReachedTarget are left alone, so the next Update resumes steering.
            character.PhysicalCharacter.MovementVector = Vector3.Zero;
            character.PhysicalCharacter.RigidBody.LinearVelocity = Vector3.Zero;
            character.AnimationManager.BodyAnimation = BodyAnimations.Stand;
        }

        public void Update(float elapsedTime)
        {
            groundState.Update(elapsedTime);
            UpdateNeededMovement(elapsedTime);
            DoMovements(elapsedTime, true);
        }

        public void Update(float elapsedTime, bool setAnimations)
        {
            groundState.Update(elapsedTime);
            UpdateNeededMovement(elapsedTime);
            DoMovements(elapsedTime, setAnimations);
        }

        #endregion

        #region Public properties

        public bool ShouldRun { get; set; } 
        
        public bool IsReachedTarget
        {
            get { return isReachedTarget; }
        }

        public float NeededRotation
        {
            get { return neededRotation; }
        }

        #endregion

        #region Private movement methods

        private void UpdateNeededMovement(float elapsedTime)
        {
            // Height difference is dropped, so a target above or below still counts as reached
            // once the X and Z distance is under 0.05.
            neededMovement = targetTransformation.Translation - character.PhysicalCharacter.RigidBody.Position;
            neededMovement.Y = 0;

            if (neededMovement.Length() < distanceEpsilon)
            {
                isReachedTarget = true;
                neededRotation = 0;
                // Once reached, the turn is toward the target's own facing: acos of the dot
                // product of both +Z directions gives the angle, and the cross product's Y gives
                // its sign. Facing +Z with the target facing +X gives dot 0 and cross (0,1,0), so
                // neededRotation is +π/2.
                Vector3 targetGroundFacingDirection = Vector3.TransformNormal(new Vector3(0, 0, 1), targetTransformation);
                Vector3 characterFacingDirection = Vector3.Transform(new Vector3(0, 0, 1), character.PhysicalCharacter.RigidBody.Orientation);
                Vector3 crossProduct = Vector3.Cross(characterFacingDirection, targetGroundFacingDirection);
                float dotProduct = Vector3.Dot(characterFacingDirection, targetGroundFacingDirection);
                neededRotation = (float)Math.Acos(MathHelper.Clamp(dotProduct, -1f, 1f)) * Math.Sign(crossProduct.Y);
                return;
            }

            // While still moving, the turn is toward the movement direction; asin of the
            // cross-product length yields a magnitude from 0 to π/2, e.g. 30 degrees off gives
            // length 0.5 and π/6. Clamping absorbs lengths rounded slightly above 1.
            Vector3 neededMovementNormal = Vector3.Normalize(neededMovement);
            Vector3 characterFacingNormal = Vector3.Transform(new Vector3(0, 0, 1), character.PhysicalCharacter.RigidBody.Orientation);
            Vector3 crossMovementResultVector = Vector3.Cross(characterFacingNormal, neededMovementNormal);
            float theA = crossMovementResultVector.Length();
            neededRotation = (float)Math.Asin(MathHelper.Clamp(theA, -1f, 1f)) * Math.Sign(crossMovementResultVector.Y);
        }

        private void DoMovements(float elapsedTime, bool setAnimations)
        {
            Vector3 neededVelocity = Vector3.Zero;
            // The length check avoids normalizing a zero vector; walking uses 40% of
            // MaxMovementSpeed, so a maximum of 5 gives 2 when ShouldRun is false.
            if (neededMovement.Length() > float.Epsilon)
            {
                neededVelocity = Vector3.Normalize(neededMovement) * character.CharacterProperties.PhysicalProperties.MaxMovementSpeed;
                if (!ShouldRun)
                    neededVelocity *= 0.4f;
            }
            // Cleared first so each early return below leaves the character with no commanded
            // movement for the frame.
            character.PhysicalCharacter.MovementVector = Vector3.Zero;

            // If we just started jumping or just landed
            if (groundState.CurrentState == CharacterGroundSensor.CharacterGroundState.OnTheGround)
            {
                // Also fires when the state is already OnTheGround but InMidAir is still showing.
                // JumpEnd plays once only after more than 0.25 s of air time and only if the
                // character has it; otherwise Stand is set. The frame then ends without movement.
                if (previousGroundState != CharacterGroundSensor.CharacterGroundState.OnTheGround || character.AnimationManager.BodyAnimation == BodyAnimations.InMidAir)
                {
                    if (groundState.MidAirDurationBeforeLanding > 0.25f && character.AnimationManager.HasBodyAnimation(BodyAnimations.JumpEnd))
                        character.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.JumpEnd, BodyAnimations.Stand);
                    else
                        character.AnimationManager.BodyAnimation = BodyAnimations.Stand;
                    previousGroundState = groundState.CurrentState;
                    return;
                }
            }
            previousGroundState = groundState.CurrentState;

            // While a jump start or end plays, the frame ends here with MovementVector zero, so
            // the character neither moves nor turns.
            if (character.AnimationManager.BodyAnimation == BodyAnimations.JumpStart || character.AnimationManager.BodyAnimation == BodyAnimations.JumpEnd)
                return;

            if (groundState.CurrentState != CharacterGroundSensor.CharacterGroundState.OnTheGround)
            {
                // The InMidAir animation appears only after 0.5 s, so short hops keep their
                // current animation; the horizontal velocity is still applied as air control.
                if (
                    character.AnimationManager.BodyAnimation != BodyAnimations.JumpStart &&
                    character.AnimationManager.BodyAnimation != BodyAnimations.JumpEnd &&
                    groundState.MidAirDuration > 0.5f
                    )
                    character.AnimationManager.BodyAnimation = BodyAnimations.InMidAir;
                character.PhysicalCharacter.MovementVector = neededVelocity;
                return;
            }

            // Once reached, the position is set straight to the target translation, including its
            // height.
            if (isReachedTarget)
                character.PhysicalCharacter.RigidBody.Position = targetTransformation.Translation;
            else
                character.PhysicalCharacter.MovementVector = neededVelocity;

            float rotation = 0;
            // The yaw step is capped by maxRotationInSecond times elapsedTime; a needed +π/2 at
            // 1/60 s turns about 0.0367 radians now and the rest over later frames.
            if (Math.Abs(neededRotation) > float.Epsilon)
            {
                // Adjust the orientation towards the direction
                rotation = MathHelper.Clamp(neededRotation, -maxRotationInSecond * elapsedTime, maxRotationInSecond * elapsedTime);
                Vector3 eulerAngles = new Vector3(0, rotation, 0);
                Quaternion resultOrientation = SyroZo.Physics.QuaternionExtension.GetNewOrientation(character.PhysicalCharacter.RigidBody.Orientation, eulerAngles);
                character.PhysicalCharacter.RigidBody.Orientation = resultOrientation;
            }

            if (setAnimations)
            {
                if (IsReachedTarget)
                    SetTurnAnimation(rotation);
                else
                    SetMovementAnimation();
            }
        }

        /// <summary>
        /// Limits the change from the actual horizontal velocity to MovementVector to acceleration
        /// units per second squared. With MovementVector (5,0,0), zero actual velocity and
        /// elapsedTime 0.1, the required rate is 50, above 25, so MovementVector becomes (2.5,0,0);
        /// a zero elapsed time clears it.
        /// </summary>
        private void EnforceAcceleration(float elapsedTime)
        {
            if (elapsedTime > float.Epsilon)
            {
                Vector3 actualVelocity = character.ActualLinearVelocity;
                actualVelocity.Y = 0;
                Vector3 theVelocity = (character.PhysicalCharacter.MovementVector - actualVelocity) / elapsedTime;

                float velocityLength = theVelocity.Length();
                if (velocityLength > acceleration)
                {
                    Vector3 a = theVelocity * (acceleration / velocityLength);
                    Vector3 resultVelocity = actualVelocity + a * elapsedTime;
                    character.PhysicalCharacter.MovementVector = resultVelocity;
                }
            }
            else
                character.PhysicalCharacter.MovementVector = Vector3.Zero;
        }

        private void SetTurnAnimation(float rotation)
        {
            if (Math.Abs(rotation) > float.Epsilon)
            {
                if (rotation > 0)
                    character.AnimationManager.BodyAnimation = BodyAnimations.TurnToLeft;
                else
                    character.AnimationManager.BodyAnimation = BodyAnimations.TurnToRight;
            }
            else
                character.AnimationManager.BodyAnimation = BodyAnimations.Stand;
        }

        private void SetMovementAnimation()
        {
            // Speed is horizontal and relative to the ground body, so standing on a moving ground
            // body does not count as walking. Above half of MaxMovementSpeed is Run and above 0.1
            // is Walk: with a maximum of 5, a speed of 2 shows Walk and 5 shows Run.
            Vector3 velocityRelativeToGround = character.PhysicalCharacter.RigidBody.LinearVelocity - character.PhysicalCharacter.GroundLinearVelocity;
            Vector3 velocity = velocityRelativeToGround;
            velocity.Y = 0;
            float speed = velocity.Length();
            if (speed > character.CharacterProperties.PhysicalProperties.MaxMovementSpeed * 0.5f + float.Epsilon)
                character.AnimationManager.BodyAnimation = BodyAnimations.Run;
            else if (speed > 0.1f)
                character.AnimationManager.BodyAnimation = BodyAnimations.Walk;
            else
                character.AnimationManager.BodyAnimation = BodyAnimations.Stand;
        }
        #endregion
    }
}
