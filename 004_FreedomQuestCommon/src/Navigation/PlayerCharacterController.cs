/*
 * Turns the player's stick and button input into character movement, rotation, crouching, jumping,
 * body animations and chase-camera placement, once per frame. Update is the only public entry
 * point. It updates the ground sensor, then runs DoMovements, DoCrouch, DoJump and UpdateCamera in
 * that order, so each step sees the same ground state and the animation chosen by the steps before
 * it. The controller keeps state between frames: the previous ground state, the time since the
 * last landing animation, and the camera direction. Enabled blocks movement, crouching and
 * jumping, and it freezes the camera direction.
 */
using System;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using SyroZo.Physics;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.CameraDirecting;
using SyroZo.Audio;

namespace FreedomQuest.Common.Navigation
{
    public class PlayerCharacterController : ICharacterController
    {
        #region Constants

        /// <summary>Sets the stick sensitivity, used to control the movement speed</summary>
        public const float WalkThreshold = 0.4F;

        /// <summary>
        /// A grounded speed above MaxMovementSpeed * 0.5 picks Run, otherwise Walk; with
        /// MaxMovementSpeed 6, speeds above 3 run.
        /// </summary>
        public const float WalkAnimationThreshold = 0.5f;
        /// <summary>
        /// Limit in speed units per second squared that EnforceAcceleration applies to forward
        /// speed-up when AlwaysRun is off.
        /// </summary>
        private const float acceleration = 25F;
        private const float movementStartThreshold = 0.25F; // Minimun amount the player have to move the stick to be considered moving
        private const float rotationStartThreshold = 0.25F; // Minimun amount the player have to move the stick to be considered rotating
        /// <summary>
        /// About 2.199 radians per second; stick turning scales this by the stick's X value, and
        /// auto-rotation doubles it to about 4.398.
        /// </summary>
        private const float rotationFactor = 126F * MathHelper.Pi / 180F; // 126 degrees per second expressed in radians per second
        /// <summary>
        /// A landing plays JumpEnd only if at least 2 seconds have passed since the last JumpEnd; a
        /// quicker landing just goes to Stand.
        /// </summary>
        private const float minTimeBetweenJumpEnds = 2.0f;
        /// <summary>
        /// Vertical is in offset units per second and horizontal in radians per second, both at
        /// full stick; the negative signs make the camera move against the stick's sign.
        /// </summary>
        private const float cameraVerticalMovementSpeed = -4.5F;
        private const float cameraHorizontalMovementSpeed = -3.0F;

        #endregion Constants

        #region Variables

        private Character playerCharacter;
        private InputServices inputServices;
        /// <summary>
        /// While true, UpdateCamera puts the camera behind the character and resets the game
        /// camera; it is cleared only after the first normal gameplay update.
        /// </summary>
        private bool firstTime = true;
        private bool enabled = true;
        /// <summary>
        /// Owned by this controller and bound to the same character; it must be updated each frame
        /// before any code reads CurrentState.
        /// </summary>
        private CharacterGroundSensor groundState;
        /// <summary>
        /// Starts as OnTheGround, so the first frame on the ground is not taken as a landing.
        /// </summary>
        private CharacterGroundSensor.CharacterGroundState previousGroundState = CharacterGroundSensor.CharacterGroundState.OnTheGround;
        /// <summary>
        /// Starts far above minTimeBetweenJumpEnds, so the very first landing can play JumpEnd.
        /// </summary>
        private float elapsedTimeFromJumpEnds = 1000.0f;
        private CameraDirector cameraDirector = null;
        /// <summary>
        /// Kept between frames so that camera-stick rotations add up; it only changes direction
        /// through UpdateCamera.
        /// </summary>
        private Vector3 cameraDirection = new Vector3(0.0f, 0.0f, 1.0f);

        #endregion Variables

        #region Initialization

        public PlayerCharacterController(Character playerCharacter, InputServices inputServices, CameraDirector cameraDirector)
        {
            this.playerCharacter = playerCharacter;
            this.inputServices = inputServices;
            this.cameraDirector = cameraDirector;
            this.groundState = new CharacterGroundSensor(playerCharacter);
        }

        #endregion Initialization

        #region Public properties

        public Character Character
        {
            get { return playerCharacter; }
        }

        #endregion Public properties

        #region Methods

        /// <summary>
        /// There are three cases. A dead character stops moving and plays Death, but the camera can
        /// still be turned. A pickable character with physics off (a cutscene) is held in Stand
        /// with no camera update. Otherwise the full input pipeline runs.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (Character.GameplayProperties.IsDead)
            {
                // Game Over
                this.Character.PhysicalCharacter.MovementVector = Vector3.Zero;
                // Death is only assigned when it is not already playing, so the animation is not
                // restarted every frame.
                if (Character.AnimationManager.BodyAnimation != BodyAnimations.Death)
                {
                    Character.AnimationManager.BodyAnimation = BodyAnimations.Death;
                }
                this.UpdateCamera(elapsedTime);
            }
            else
            {
                // In gameplay camara

                if (Character is IPickableObject && (Character as IPickableObject).PhysicsMode == PhysicsModes.Off)
                {
                    // In cutscene
                    Character.AnimationManager.BodyAnimation = BodyAnimations.Stand;
                }
                else
                {
                    // The sensor is updated first so that DoMovements, DoCrouch and DoJump all
                    // read this frame's ground state.
                    groundState.Update(elapsedTime);
                    this.DoMovements(elapsedTime);
                    this.DoCrouch(elapsedTime);
                    this.DoJump(elapsedTime);
                    this.UpdateCamera(elapsedTime);
                    // Cleared only here, so frames spent dead or in a cutscene do not use up the
                    // first-frame camera reset.
                    this.firstTime = false;
                }
            }
        }

        /// <summary>
        /// When false, movement, crouch and jump input are ignored, and the camera keeps its stored
        /// direction.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>Initial movement control</summary>
        private void DoMovements(float elapsedTime)
        {
            // The landing timer advances every frame, including frames that return early below.
            this.elapsedTimeFromJumpEnds += elapsedTime;
            // Movement is cleared first, so every path that returns early or sets nothing leaves
            // the character with no commanded movement this frame.
            playerCharacter.PhysicalCharacter.MovementVector = Vector3.Zero;

            Vector2 movementStick = inputServices.MovementStick;

            // Auto Running management
            if (this.Character.CharacterProperties.PhysicalProperties.AlwaysRun)
            {
                // With AlwaysRun, any forward push becomes full stick; backward input is left as
                // it is.
                if (movementStick.Y > 0)
                {
                    movementStick.Y = 1;
                }
            }

            // Animations managament
            if (groundState.CurrentState == CharacterGroundSensor.CharacterGroundState.OnTheGround &&
                (previousGroundState != CharacterGroundSensor.CharacterGroundState.OnTheGround || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.InMidAir))
            {
                // A landing counts as a real fall only after more than 0.25 s in the air. For
                // example, a fall of 0.6 s that comes 3 s after the last JumpEnd plays JumpEnd
                // then Stand, while a 0.2 s hop just goes to Stand.
                if (groundState.MidAirDurationBeforeLanding > movementStartThreshold && this.elapsedTimeFromJumpEnds >= minTimeBetweenJumpEnds)
                {
                    // Landing
                    this.elapsedTimeFromJumpEnds = 0;
                    playerCharacter.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.JumpEnd, BodyAnimations.Stand);
                }
                else
                {
                    playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.Stand;
                }
                // The landing branch returns no movement for this frame, because MovementVector is
                // still zero.
                this.previousGroundState = groundState.CurrentState;
            }
            else
            {
                previousGroundState = groundState.CurrentState;

                // If in jump animation go out (it happens in midair)
                if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpStart || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpEnd)
                {
                    // While a jump start or end is playing, no movement is applied;
                    // previousGroundState has already been updated above.
                    return;
                }

                // Midair movements
                if (groundState.CurrentState != CharacterGroundSensor.CharacterGroundState.OnTheGround && groundState.MidAirDuration > movementStartThreshold)
                {
                    // InMidAir is only set after more than 0.5 s in the air, twice the movement
                    // threshold, so short drops keep their ground animation.
                    if (playerCharacter.AnimationManager.BodyAnimation != BodyAnimations.JumpStart &&
                        playerCharacter.AnimationManager.BodyAnimation != BodyAnimations.JumpEnd &&
                        groundState.MidAirDuration > movementStartThreshold * 2.0f)
                    {
                        playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.InMidAir;
                    }

                    // Air control ignores the stick's magnitude and uses only its sign per axis,
                    // at 40% of MaxMovementSpeed.
                    if (Math.Abs(movementStick.X) > movementStartThreshold || Math.Abs(movementStick.Y) > movementStartThreshold)
                    {
                        Vector3 vector1 = Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation);
                        // Turning the forward vector by -90 degrees about Up gives the sideways
                        // axis that a positive stick X pushes along.
                        Vector3 vector2 = Vector3.Transform(vector1, Matrix.CreateFromAxisAngle(Vector3.Up, -MathHelper.PiOver2));

                        float x = Math.Sign(movementStick.X) * playerCharacter.CharacterProperties.PhysicalProperties.MaxMovementSpeed * WalkThreshold;
                        float z = Math.Sign(movementStick.Y) * playerCharacter.CharacterProperties.PhysicalProperties.MaxMovementSpeed * WalkThreshold;
                        // Example: MaxMovementSpeed 5 and stick (0.3, 0.9) gives x = 2 and z = 2,
                        // so the character drifts 2 forward plus 2 sideways, about 2.83 in total.
                        Vector3 movementVector = vector1 * z + vector2 * x;
                        playerCharacter.PhysicalCharacter.MovementVector = movementVector;
                    }
                }
                else
                {
                    // Crouching blocks walking and turning here; DoCrouch alone controls the
                    // crouch state.
                    if (enabled && !this.Character.IsCrouching)
                    {
                        // Forward movement control
                        if (Math.Abs(movementStick.Y) > movementStartThreshold)
                        {
                            Vector3 characterDirection = Vector3.Normalize(Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation));
                            Vector3 chaseDirection = cameraDirector.PlayerCamera.ChaseDirection;
                            chaseDirection.Y = 0;
                            // The camera's chase direction is flattened to the horizontal plane
                            // before comparing headings, so camera pitch does not affect the
                            // angle.
                            chaseDirection = Vector3.Normalize(chaseDirection);

                            float alpha1 = (float)Math.Atan2(characterDirection.Z, characterDirection.X);
                            float alpha2 = (float)Math.Atan2(chaseDirection.Z, chaseDirection.X);
                            // This is the heading difference between the character and the camera.
                            // It goes through Angle before its size is tested against 0.1 radians.
                            float rotation = alpha1 - alpha2;
                            Angle angle = new Angle(rotation);
                            rotation = angle.Radians;

                            // If the character faces more than about 0.1 rad away from the camera,
                            // it turns toward the camera while moving along the camera direction.
                            if (Math.Abs(rotation) > 0.1f)
                            {
                                // Character auto-rotation (when movement hits Z+ or Z- axis)

                                float yrotation = rotationFactor * elapsedTime * 2.0f;

                                // We want to stop exactly at the end of the rotation
                                yrotation = MathHelper.Clamp(yrotation, 0, Math.Abs(rotation));

                                // -1 = clock wise, 1 = anti-clock wise
                                yrotation *= Math.Sign(rotation);

                                Vector3 rotationVector = new Vector3(0, yrotation, 0);
                                Quaternion newOrientation = playerCharacter.PhysicalCharacter.RigidBody.Orientation.GetNewOrientation(rotationVector);

                                playerCharacter.PhysicalCharacter.RigidBody.Orientation = newOrientation;

                                // While auto-rotating, the character moves along the camera's
                                // flattened direction rather than its half-turned body direction;
                                // backward stick moves it toward the camera.
                                Vector3 moveDir = chaseDirection;
                                float moveForce = movementStick.Y * playerCharacter.CharacterProperties.PhysicalProperties.MaxMovementSpeed;
                                Vector3 movementVector = moveDir * moveForce;

                                playerCharacter.PhysicalCharacter.MovementVector = movementVector;
                            }
                            else
                            {
                                // Character movement (hit X+ or X- axis)
                                Vector3 moveDir = Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation);
                                // Once aligned, the character moves along its own forward axis,
                                // scaled by the stick, so stick Y of -1 backs up at full speed.
                                float moveForce = movementStick.Y * playerCharacter.CharacterProperties.PhysicalProperties.MaxMovementSpeed;
                                Vector3 movementVector = moveDir * moveForce;

                                playerCharacter.PhysicalCharacter.MovementVector = movementVector;
                            }
                        }

                        if (!this.Character.CharacterProperties.PhysicalProperties.AlwaysRun)
                        {
                            // AlwaysRun skips the acceleration limit, so it reaches full speed at
                            // once.
                            this.EnforceAcceleration(elapsedTime);
                        }

                        // Movement animations
                        SetMovementAnimation();

                        // Rotation control
                        if (Math.Abs(movementStick.X) > movementStartThreshold)
                        {
                            // Pushing the stick right (positive X) gives a negative yaw;
                            // SetTurnAnimation reads this sign to choose TurnToRight.
                            float yrotation = -movementStick.X * rotationFactor;
                            Vector3 rotationVector = new Vector3(0, yrotation * elapsedTime, 0);
                            Quaternion newOrientation = playerCharacter.PhysicalCharacter.RigidBody.Orientation.GetNewOrientation(rotationVector);
                            playerCharacter.PhysicalCharacter.RigidBody.Orientation = newOrientation;
                            SetTurnAnimation(yrotation);
                        }
                    }
                    else
                    {
                        // Character is disabled or crouching
                        playerCharacter.PhysicalCharacter.MovementVector = new Vector3(0.0f);
                        // The animation is still refreshed, so a crouch-locked or disabled
                        // character that is sliding still shows Walk or Run from its real
                        // velocity.
                        SetMovementAnimation();
                    }
                }
            }
        }

        /// <summary>
        /// Limits how fast forward movement builds up. It caps the change from the current
        /// horizontal velocity toward the commanded MovementVector at 25 units per second squared.
        /// It does nothing for backward or neutral stick, or when the character is already going
        /// faster than commanded.
        /// </summary>
        private void EnforceAcceleration(float elapsedTime)
        {
            // Player is backing
            if (inputServices.MovementStick.Y <= float.Epsilon)
            {
                return;
            }

            if (elapsedTime > float.Epsilon)
            {
                Vector3 lv = this.Character.ActualLinearVelocity;
                lv.Y = 0;
                // Comparing lengths only means a character carried faster than its target, for
                // example by a slope, is never slowed down by this method.
                if (lv.Length() > playerCharacter.PhysicalCharacter.MovementVector.Length())
                {
                    // When the movement is too fast this law does not apply
                    return;
                }

                // Example: target length 5, current 0 and elapsedTime 0.016 give a required
                // acceleration of 312.5. That is scaled down to 25, so this frame's commanded
                // velocity is only 0.4 long.
                Vector3 deltaV = (this.Character.PhysicalCharacter.MovementVector - lv) / elapsedTime;
                float calcAccn = deltaV.Length();
                if (calcAccn > acceleration)
                {
                    Vector3 accn = deltaV * (acceleration / calcAccn);
                    Vector3 newLinearVelocity = lv + accn * elapsedTime;
                    this.Character.PhysicalCharacter.MovementVector = newLinearVelocity;
                }
            }
            else
            {
                // A zero or negative time step would divide by zero, so movement is cleared
                // instead.
                this.Character.PhysicalCharacter.MovementVector = Vector3.Zero;
            }
        }

        /// <summary>Sets the turn animation according with the rotation specified</summary>
        private void SetTurnAnimation(float rotation)
        {
            // Turn animations only replace Stand, so they never interrupt walking or running; a
            // yaw of 0.1 or less keeps Stand.
            if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.Stand && Math.Abs(rotation) > 0.1f)
            {
                if (rotation > 0)
                {
                    playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.TurnToLeft;
                }
                else
                {
                    playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.TurnToRight;
                }
            }
        }

        private void SetMovementAnimation()
        {
            if (Character.IsCrouching)
            {
                return;
            }

            // Speed is measured relative to the ground's own motion, so standing on a moving
            // platform does not play Walk or Run.
            Vector3 actualLinearVelocity = playerCharacter.PhysicalCharacter.RigidBody.LinearVelocity - playerCharacter.PhysicalCharacter.GroundLinearVelocity;

            // Do not use the y value
            Vector3 actualLinearVelocityi = actualLinearVelocity;
            actualLinearVelocityi.Y = 0;

            float speed = actualLinearVelocityi.Length();
            if (speed > 0.1)
            {
                if (!Character.PhysicalCharacter.IsObstructed)
                {
                    // Example: MaxMovementSpeed 6 gives Run above 3, Walk from just above 0.1 up
                    // to 3, and Stand at 0.1 or less.
                    if (speed > playerCharacter.CharacterProperties.PhysicalProperties.MaxMovementSpeed * WalkAnimationThreshold + float.Epsilon)
                    {
                        playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.Run;
                    }
                    else
                    {
                        playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.Walk;
                    }
                }
                else
                {
                    // Push is chosen for any obstructed movement above 0.1, whatever the speed.
                    playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.Push;
                }
            }
            else
            {
                playerCharacter.AnimationManager.BodyAnimation = BodyAnimations.Stand;
            }
        }

        /// <summary>
        /// Crouching only starts or ends on the ground, outside jump animations, and while enabled.
        /// Holding the key plays CrouchStart, then Crouch; releasing it from Crouch plays
        /// CrouchEnd, then Stand.
        /// </summary>
        private void DoCrouch(float elapsedTime)
        {
            if (!this.Character.AnimationManager.CanCrouch)
            {
                return;
            }
            if (groundState.CurrentState != CharacterGroundSensor.CharacterGroundState.OnTheGround)
            {
                return;
            }
            if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpStart || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpEnd || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.InMidAir)
            {
                return;
            }
            if (enabled)
            {
                if (inputServices.IsKeyDown(GameActionKey.Crouch))
                {
                    // Holding the key while already crouching does not restart CrouchStart every
                    // frame.
                    if (this.Character.IsCrouching)
                    {
                        // Is crouching, do nothing
                    }
                    else
                    {
                        // trying to crouch
                        playerCharacter.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.CrouchStart, BodyAnimations.Crouch);
                    }
                }
                else
                {
                    if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.Crouch && playerCharacter.AnimationManager.BodyAnimation != BodyAnimations.CrouchStart && playerCharacter.AnimationManager.BodyAnimation != BodyAnimations.CrouchEnd)
                    {
                        playerCharacter.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.CrouchEnd, BodyAnimations.Stand);
                    }
                }
            }
        }

        /// <summary>
        /// A jump is only attempted on the ground, when not crouching, outside jump animations, and
        /// while enabled.
        /// </summary>
        private void DoJump(float elapsedTime)
        {
            if (groundState.CurrentState != CharacterGroundSensor.CharacterGroundState.OnTheGround)
            {
                return;
            }
            if (this.Character.IsCrouching)
            {
                return;
            }
            if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpStart || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.JumpEnd || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.InMidAir)
            {
                return;
            }
            if (enabled && inputServices.IsKeyDown(GameActionKey.Jump))
            {
                // JumpStart then InMidAir is only queued when the physics jump reports success;
                // otherwise the animation is left as it is.
                if (playerCharacter.PhysicalCharacter.Jump(playerCharacter.CharacterProperties.PhysicalProperties.JumpPower))
                {
                    playerCharacter.AnimationManager.SetPlayOnceBodyAnimation(BodyAnimations.JumpStart, BodyAnimations.InMidAir);
                }
            }
        }

        /// <summary>
        /// Updates the chase camera's horizontal direction and vertical offset. The offset keeps
        /// its length, and its height is clamped between a quarter of the character's height below
        /// the target and half the offset length above it.
        /// </summary>
        private void UpdateCamera(float elapsedTime)
        {
            PlayerCamera playerCamera = cameraDirector.PlayerCamera;
            float chaseOffsetLength = playerCamera.PositionOffset.Length();

            float minHeight = -this.Character.CharacterProperties.PhysicalProperties.Height / 4.0f;
            // Example: offset length 8 and character height 2 give a height range of -0.5 to 4.
            float maxHeight = chaseOffsetLength / 2.0f;

            if (firstTime)
            {
                // On the first frame the camera direction is taken from the character's forward
                // axis, so the view starts behind the character.
                this.cameraDirection = Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation);
                this.cameraDirection.Normalize();
                playerCamera.ChaseDirection = cameraDirection;
                cameraDirector.GameCamera.ResetCamera();
            }

            if (!this.enabled)
            {
                this.cameraDirection.Normalize();
                playerCamera.ChaseDirection = cameraDirection;
            }


            // Orbiting with the camera stick is only allowed while standing or dead. When moving,
            // any sideways stick input instead puts the camera back behind the character.
            if (playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.Stand || playerCharacter.AnimationManager.BodyAnimation == BodyAnimations.Death)
            {
                if (Math.Abs(inputServices.CameraStick.X) > float.Epsilon)
                {
                    // The rotation per frame is elapsedTime * -3 * stick X radians; for example,
                    // full right stick for 0.5 s turns the camera by 1.5 rad.
                    this.cameraDirection = Vector3.Transform(this.cameraDirection, Matrix.CreateRotationY(elapsedTime * cameraHorizontalMovementSpeed * inputServices.CameraStick.X));
                }
                this.cameraDirection.Normalize();
                playerCamera.ChaseDirection = cameraDirection;
            }
            else
            {
                if (Math.Abs(inputServices.MovementStick.X) > float.Epsilon)
                {
                    this.cameraDirection = Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation);
                    this.cameraDirection.Normalize();
                    playerCamera.ChaseDirection = cameraDirection;
                }
            }

            if (Math.Abs(inputServices.CameraStick.Y) > float.Epsilon)
            {
                Vector3 offset = playerCamera.PositionOffset;
                offset.Y += inputServices.CameraStick.Y * elapsedTime * cameraVerticalMovementSpeed;
                // Normalizing and rescaling after the height change keeps the camera at the same
                // distance, so the stick swings it along an arc.
                offset = Vector3.Normalize(offset) * chaseOffsetLength;

                if (offset.Y > maxHeight)
                {
                    offset.Y = maxHeight;
                }
                if (offset.Y < minHeight)
                {
                    offset.Y = minHeight;
                }
                // Rescaling again after the clamp keeps the length exact, so the final height can
                // end up slightly off the clamp value.
                offset = Vector3.Normalize(offset) * chaseOffsetLength;

                playerCamera.PositionOffset = offset;
            }
        }
        #endregion Methods
    }
}
