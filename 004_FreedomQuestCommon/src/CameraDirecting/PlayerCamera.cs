using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Physics;
using FreedomQuest.Common.CameraDirecting;
using SyroZo.Physics.RayCasting;
using System;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Common.CameraDirecting
{
    /// <summary>
    /// Defines the camera targetting a moving object for backward visibility.
    /// </summary>
    /// <remarks>
    /// Gameplay camera is always looking at the target's back for player to have visibility.
    /// </remarks>
    public class PlayerCamera : IBasicCamera
    {
        #region Fields

        /// <summary>
        /// Chase camera that stays behind the target and moves closer when geometry blocks the
        /// view.
        /// </summary>
        private World physicsWorld;
        private ICameraTarget targetObject;
        private RigidBody targetRigibody;
        /// <summary>
        /// Holds only the target's own rigid body, so the visibility ray casts never hit the target
        /// itself.
        /// </summary>
        private List<RigidBody> exceptions = new List<RigidBody>();
        private Vector3 chaseDirection = new Vector3(1,0,0);
        private Vector3 positionOffset = new Vector3(0, 1f, 2f);
        private Vector3 position;
        private Vector3 up = Vector3.Up;
        private float fieldOfView = MathHelper.Pi / 3;
        private float cameraVisiblitySphereRadius = .2f;
        private float cameraMinSafeDistance = .3f;
        private bool needsToUpdatePositionOffset = true;
        #endregion //Fields

        #region Constructors

        public PlayerCamera(World physicsWorld, ICameraTarget targetObject, RigidBody targetRigibody)
        {
            this.physicsWorld = physicsWorld;
            TargetObject = targetObject;
            TargetRigibody = targetRigibody;
        }

        #endregion //Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the Target ICameraTarget object.
        /// </summary>
        public ICameraTarget TargetObject
        {
            get { return targetObject; }
            set {
                targetObject = value;
                needsToUpdatePositionOffset = true;
            }
        }
        
        /// <summary>
        /// Gets or sets the targeted rigibody.
        /// </summary>
        public RigidBody TargetRigibody
        {
            get { return targetRigibody; }
            set
            {
                targetRigibody = value;
                exceptions.Clear();
                if (targetRigibody != null)
                    exceptions.Add(targetRigibody);
            }
        }

        /// <summary>
        /// Gets or sets the chase direction for object which is tied to this camera. Should be normalized necessairly.
        /// </summary>
        /// <exception cref="System.ArgumentException">Thrown when value has zero length.</exception>
        public Vector3 ChaseDirection
        {
            get { return chaseDirection; }
            set
            {
                if (value.Length() <= Single.Epsilon)
                    throw new ArgumentException("Chase direction should have a length greater than zero.", "ChaseDirection");
                chaseDirection = value;
                chaseDirection.Normalize();
            }
        }

        /// <summary>
        /// Gets or sets the vector that refers the camera position from the camera's target.
        /// </summary>
        /// <remarks>
        /// PositionOffset is the vector for the relative position of the camera to the traget object. When the camera is positioned, the position of the camera is calculated
        /// using this vector by adding this vector to the position of the target.
        /// </remarks>
        public Vector3 PositionOffset
        {
            get { return positionOffset; }
            set { positionOffset = value; }
        }

        /// <summary>
        /// Gets the camera's exact position.
        /// </summary>
        public Vector3 Position
        {
            get { return position; }
        }

        /// <summary>
        /// Gets the Target.
        /// </summary>
        public Vector3 Target
        {
            get { return TargetObject.BoundingVolume.Center; }
        }

        /// <summary>
        /// Gets the camera's up vector.
        /// </summary>
        /// <exception cref="System.ArgumentException">Thrown when value has zero length.</exception>
        public Vector3 UpVector
        {
            get { return up; }
            set
            {
                if (value.Length() <= Single.Epsilon)
                    throw new ArgumentException("Up direction should have a length greater than zero.", "Up");
                up = value;
                up.Normalize();
            }
        }

        /// <summary>
        /// Gets the FieldOfView.
        /// </summary>
        public float FieldOfView
        {
            get { return fieldOfView; }
            set { fieldOfView = value; }
        }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Order matters: size the offset, place the camera, then pull it in front of any obstacle.
        /// </summary>
        public void Update(float elapsedTime)
        {
            UpdatePositionOffset();
            UpdateWorldPositions();
            CheckForVisiblity();
        }

        /// <summary>
        /// Casts a ray both ways and uses the hit nearest the target. This also catches surfaces
        /// that a one-way cast could miss.
        /// </summary>
        private void CheckForVisiblity()
        {
            Vector3 target = Target;
            LimitedRay ray = new LimitedRay(position, target);
            RayCastResult resultInitialToFinal = physicsWorld.GetRayCastResult(ray, exceptions);
            LimitedRay ray2 = new LimitedRay(target, position);
            RayCastResult resultFinalToInicial = physicsWorld.GetRayCastResult(ray2, exceptions);

            RayCastResult result = null;
            if (resultInitialToFinal != null)
                result = resultInitialToFinal;
            if (resultFinalToInicial != null)
            {
                if (result == null)
                {
                    result = resultFinalToInicial;
                }
                else
                {
                    if (Vector3.Distance(target, resultFinalToInicial.Position) < Vector3.Distance(target, result.Position))
                    {
                        result = resultFinalToInicial;
                    }
                }
            }
            if (result != null)
            {
                float resultDistance = Vector3.Distance(result.Position, target);
                Vector3 temp = Vector3.Normalize(target - position);
                // The camera goes slightly in front of the hit point, by at most resultDistance
                // minus the safe distance, and never less than zero.
                float clampedArmLength = MathHelper.Clamp(cameraVisiblitySphereRadius, 0, resultDistance - cameraMinSafeDistance);
                temp *= clampedArmLength;
                position = result.Position + temp;
            }
        }

        private void UpdatePositionOffset()
            {
            // A target with no size yet gets no new offset, and the resize is tried again next
            // frame.
            if (targetObject.BoundingVolume.Extent <= float.Epsilon)
            {
                needsToUpdatePositionOffset = true;
                return;
            }
            if (needsToUpdatePositionOffset)
            {
                // Distance grows with the target's size. An extent of 1.8 gives 2.0, a sphere
                // radius of 0.2 and a safe distance of about 0.29.
                float desiredTargetDistance = 0.2f + targetObject.BoundingVolume.Extent * 1f;
                positionOffset = Vector3.Normalize(positionOffset) * desiredTargetDistance;
                cameraVisiblitySphereRadius = desiredTargetDistance /10;
                cameraMinSafeDistance = desiredTargetDistance / 7;
                needsToUpdatePositionOffset = false;
            }
        }

        private void UpdateWorldPositions()
        {
            Matrix viewMatrix = Matrix.Identity;
            viewMatrix.Forward = ChaseDirection;
            viewMatrix.Up = UpVector;
            // Builds a basis from chase direction and up vector so the offset is turned into world
            // space behind the target.
            viewMatrix.Right = Vector3.Cross(UpVector, ChaseDirection);
            position = Target + Vector3.TransformNormal(PositionOffset, viewMatrix);
        } 

        #endregion //Methods
    }
}
