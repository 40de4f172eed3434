/*
 * Drives a guard robot each frame. While nothing is detected it falls back to the base path
 * navigation. Once the player is seen or heard, it turns toward the player and fires when aligned.
 * Firing and killing happen in separate steps: on a frame where the robot reports IsGunFired, the
 * controller checks line of sight and a facing cone before setting the player's health to zero.
 * While the shooting animation plays, it only keeps turning toward the player and skips detection.
 * A five-unit memory window after the last detection keeps the robot aware but issues no movement.
 */
using System;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.AI;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Episode101.Characters
{
    class GuardRobotController : AICharacterPathNavigator
    {
        #region Private Fields

        private bool isHostile = true;
        /// <summary>
        /// Starts far above the 5-unit memory window tested in Update, so a new robot begins
        /// unaware instead of acting as if it had just spotted the player.
        /// </summary>
        private float timeFromLastWarning = 1000f;
        /// <summary>
        /// Created with a null first argument; in this class it serves only the see and hear tests
        /// against the player.
        /// </summary>
        private WorldModel worldModle;
        private GameServices gameServices;
        private Scene scene;

        #endregion

        #region Constructor

        public GuardRobotController(Character character, Scene scene, GameServices gameServices)
            : base(character)
        {
            this.scene = scene;
            this.gameServices = gameServices;
            worldModle = new WorldModel(null, gameServices);
        }

        #endregion

        #region Public Properties

        public bool IsDead
        {
            get { return Character.GameplayProperties.IsDead; }
        }

        public bool IsGunFired
        {
            // Casts Character to GuardRobot, so the controlled character must be a GuardRobot.
            get { return (Character as Characters.GuardRobot).IsGunFired; }
            
        }

        public bool IsShooting
        {
            get { return Character.AnimationManager.BodyAnimation == Common.Characters.AnimationManagement.BodyAnimations.Throw; }
        }
    

        #endregion

        #region Public Methods
        
        public override void Update(float elapsedTime)
        {
            bool visible = false;
            bool audible = false;

            // Resolves a shot: the kill happens only if, on the frame the gun reports as fired,
            // the player is still visible and roughly in front of the robot.
            if (IsGunFired)
            {
                visible = worldModle.CharacterCanSee(Character, scene.Characters.PlayerCharacter);

                if (visible)
                {
                    // Direction is normalized before Y is zeroed, so it is shorter than unit
                    // length when the player is above or below, which shrinks the dot product and
                    // narrows the cone. For a player at the same height the dot is the plain
                    // cosine, and 0.75 allows about 41 degrees either side of forward.
                    Vector3 direction = Vector3.Normalize(scene.Characters.PlayerCharacter.WorldTransformation.Translation - Character.WorldTransformation.Translation);
                    direction.Y = 0;

                    Vector3 forward = Vector3.TransformNormal(Vector3.UnitZ, Character.WorldTransformation);

                    if (Vector3.Dot(direction, forward) > 0.75f)
                    {
                        scene.Characters.PlayerCharacter.GameplayProperties.Health = 0;
                    }
                    
                }
            }

            // While the throw animation plays, the robot only keeps turning toward the player;
            // returning here also stops the warning timer from advancing.
            if (IsShooting)
            {
                CharacterController.SetMovementTarget(GetTargetFacingTransformation(scene.Characters.PlayerCharacter));
                CharacterController.Update(elapsedTime, false);
                return;
            }

            timeFromLastWarning += elapsedTime;

            // Detection is tested only while hostile and while the player is alive, so a dead
            // player no longer refreshes the timer.
            if (isHostile && !scene.Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                visible = worldModle.CharacterCanSee(Character, scene.Characters.PlayerCharacter);
                audible = worldModle.CharacterCanHear(Character, scene.Characters.PlayerCharacter);
            }
            
            // Being seen or heard, or having been detected within the last 5 units of time, keeps
            // the robot aware; inside that window without fresh detection neither the controller
            // nor the base navigation is updated.
            if (visible || audible || timeFromLastWarning < 5)
            {
                (Character as Characters.GuardRobot).IsAware = true;
                if (visible || audible)
                {
                    timeFromLastWarning = 0;
                    CharacterController.SetMovementTarget(GetTargetFacingTransformation(scene.Characters.PlayerCharacter));
                    CharacterController.Update(elapsedTime);

                    // The gun fires only once the remaining turn is under 0.01 and the player is
                    // alive, so the shot waits until the robot faces the player.
                    if (Math.Abs(CharacterController.NeededRotation) < 0.01f && !scene.Characters.PlayerCharacter.GameplayProperties.IsDead)
                    {
                        (Character as Characters.GuardRobot).FireGun();
                    }
                }
            }
            else
            {
                (Character as Characters.GuardRobot).IsAware = false;
                base.Update(elapsedTime);
            }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Builds a target at the robot's own rigid-body position, rotated by GetFacing toward the
        /// target's position, so the movement target only changes the robot's heading.
        /// </summary>
        private Matrix GetTargetFacingTransformation(Common.Characters.Character targetCharacter)
        {
            Quaternion facing = GetFacing(Character.PhysicalCharacter.RigidBody.Position, targetCharacter.PhysicalCharacter.RigidBody.Position);
            Vector3 position = Character.PhysicalCharacter.RigidBody.Position;

            Matrix result = Matrix.CreateFromQuaternion(facing);
            result.Translation = position;

            return result;
        }

        #endregion
    }
}
