using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Physics.ContactGeneration;
using SyroZo.Physics.RayCasting;

namespace SyroZo.Physics.PhysicalCharacters
{
    /// <summary>
    /// A 20 kg body kept upright by downward feet rays instead of a collision shape, which supplies
    /// its own ground contacts to the World. Horizontal velocity follows MovementVector. A jump can
    /// start only while grounded.
    /// </summary>
    public class PhysicalCharacter : IContactGenerator
    {
        World world;
        private string feetMaterialId;

        // Collision inforamation about ground.
        private RigidBody groundRigidBody;
        private Vector3 groundLinearVelocity;
        private Vector3 groundAngularVelocity;
        private bool enabled;
        private bool isObstructed;
        private RigidBody obstructionRigidBody;

        private float characterWidth = 0.8f;
        private float characterHeight = 1.8f;
        private float rayLength = 0.3f;
        private float rayWidth = 0.1f;

        // Enable/disable validity check of front rays for jumping.
        private bool checkForFrontObstructionEnabled = true;

        // Movement
        private Vector3 movementVector = Vector3.Zero;

        /// <summary>
        /// timeFromJump counts elapsed time since the last accepted jump. Only while jumpDone is
        /// false does it hold back a new jump, until 1.0 has passed while grounded.
        /// </summary>
        private float timeFromJump = 0;
        private float jump = 0;
        private bool jumpDone = true;

        // Offsets for the rays used in collision detection.
        private Vector3[] rayOffsets = new Vector3[]
        {
            new Vector3(1,0, 1),
            new Vector3(-1,0, 1),
            new Vector3(1,0, -1),
            new Vector3(-1,0, -1)
        };

        // The deepest interpenetrating contact feet has with a rigid body
        private float bestPenetration;

        // Indicates whether feet had collision with a surface in the previous frame.
        // Needed because while going down the slope, ray might not cast hit,
        // if penetration tolerance is too small.
        bool previousFrameOnTheGround = true;

        /// <summary>
        /// The rigid body of the character.
        /// </summary>
        private RigidBody rigidBody;

        // Contains RigidBodies that are not taken account in the collision test.
        private List<RigidBody> exceptions = new List<RigidBody>();

        // Surace normal of the rigid body that is colliding with 
        // the character's feet, and is closest. Used in velocity calculations
        // while on a slope.
        private Vector3 surfaceNormal = Vector3.Up;

        // Where to place the first ray that is used for checking if
        // the character is next to an unclimbable 
        // (when checkForFrontObstructionEnabled is true).
        private float firstRayHeight = 0.4f;

        // Where to place the second ray that is used for checking if
        // the character is next to an unclimbable 
        // (when checkForFrontObstructionEnabled is true).
        private float secondRayHeight = 0.1f;

        /// <summary>
        /// The character starts disabled. Setting Enabled to true registers both the contact
        /// generator and the body with the world.
        /// </summary>
        public PhysicalCharacter(World world)
        {
            this.world = world;

            Initialize();
        }

        #region Public methods and properties.



        public float CharacterWidth
        {
            get { return characterWidth; }
            set
            {
                characterWidth = value;
                // The collision shape is rebuilt on every change to width, height or ray length.
                // Changing RayWidth only affects the ray spacing, so no rebuild is needed.
                UpdateShape();
            }
        }

        public float CharacterHeight
        {
            get { return characterHeight; }
            set
            {
                characterHeight = value;
                UpdateShape();
            }
        }

        public float RayLength
        {
            get { return rayLength; }
            set
            {
                rayLength = value;
                UpdateShape();
            }
        }

        public float RayWidth
        {
            get { return rayWidth; }
            set { rayWidth = value; }
        }

        public RigidBody RigidBody
        {
            get { return rigidBody; }
        }

        /// <summary>
        /// Specifies material id for the feet of this character.
        /// 
        /// Used in friction and restitution tables.
        /// F.e. rubber on ice, and a bouncing ball bouncing off a ice surface.
        /// </summary>
        public string FeetMaterialId
        {
            get { return feetMaterialId; }
            set { feetMaterialId = value; }
        }

        public RigidBody GroundRigidBody
        {
            get { return groundRigidBody; }
        }


        public Vector3 GroundLinearVelocity
        {
            get { return groundLinearVelocity; }
        }

        public Vector3 GroundAngularVelocity
        {
            get { return groundAngularVelocity; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Repeated sets are ignored, so the same object is never added to the world's
                // collections twice.
                if (enabled == value)
                    return;

                enabled = value;
                if (enabled)
                {
                    world.ContactGenerators.Add(this);
                    world.RigidBodies.Add(rigidBody);
                }

                else
                {
                    world.ContactGenerators.Remove(this);
                    world.RigidBodies.Remove(rigidBody);
                }
            }
        }

        /// <summary>
        /// Gets and sets a value indicating whether the low ray and high ray
        /// is casted when the character is moving to the x or z direction.
        /// The jump will not work when low ray does not report an obstruction
        /// but high does.
        /// 
        /// Argumant: If character sees an obstruction that might be an obstacle
        /// that the character cannot climb, it won't jump over it.
        /// </summary>
        public bool CheckForFrontObstructionEnabled
        {
            get { return checkForFrontObstructionEnabled; }
            set { checkForFrontObstructionEnabled = value; }
        }

        /// <summary>
        /// Gets whether character is obstructed in move direction.
        /// </summary>
        public bool IsObstructed
        {
            get { return isObstructed; }
        }

        /// <summary>
        /// Gets the RigidBody that is obstructing the character.
        /// </summary>
        public RigidBody ObstructionRigidBody
        {
            get { return obstructionRigidBody; }
        }

        /// <summary>
        /// Updates the characters movement and ground velocity information.
        /// 
        /// Ideally should be called before World update.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (!enabled)
                return;

            // This is advanced before any checks, so it counts time spent in the air as well.
            timeFromJump += elapsedTime;

            if (checkForFrontObstructionEnabled)
                CheckForFrontObstruction();
            else
            {
                isObstructed = false;
                obstructionRigidBody = null;
            }

            Vector3 velocity = rigidBody.LinearVelocity;
            // This local hides the field of the same name. It stays zero unless the ground has
            // infinite mass (InverseMass is 0).
            Vector3 groundLinearVelocity = Vector3.Zero;

            // If ground is platform take account its velocity.
            if (groundRigidBody != null &&
                groundRigidBody.InverseMass == 0)
                groundLinearVelocity =
                    groundRigidBody.GetVelocityAtPoint(rigidBody.Position);

            this.groundLinearVelocity = groundLinearVelocity;

            // If ground is platform take account its angular velocity.
            // It simplifies the problem - ground angular velocity
            // completly alters characters position.
            if (groundRigidBody != null &&
                groundRigidBody.InverseMass == 0)
                groundAngularVelocity = groundRigidBody.AngularVelocity;
            else
                groundAngularVelocity = Vector3.Zero;

            #region Calculate velocity taking contact with the ground into account

            // User controller velocity
            if (movementVector != Vector3.Zero)
            {
                // With no ground, movement replaces the horizontal velocity. On ground, the
                // ground's velocity is added so the character rides along. A zero movement vector
                // leaves the body's velocity as it is.
                if (groundRigidBody == null)
                {
                    velocity.X = movementVector.X;
                    velocity.Z = movementVector.Z;
                }
                else
                {
                    velocity.X = groundLinearVelocity.X + movementVector.X;
                    velocity.Z = groundLinearVelocity.Z + movementVector.Z;
                }
            }

            // Jumping
            if (!jumpDone)
                // Allow to jump only if the character is on the ground.
                if (groundRigidBody == null || 
                    (groundRigidBody != null && timeFromJump >= 1.0f))
                {
                    // The state is reset for the next jump when the character is airborne, or when
                    // it is grounded a second or more after jumping. A pending jump is cancelled.
                    jumpDone = true;
                    jump = 0;
                }

            // The jump is applied once, as an absolute vertical velocity relative to the ground,
            // and jumpDone becomes false until the reset above.
            if (jump != 0 && jumpDone)
            {
                velocity.Y = groundLinearVelocity.Y + jump;
                jump = 0;
                jumpDone = false;
            }

           #endregion

            // Set the adjusted velocities.
            rigidBody.LinearVelocity = velocity;

            // Act as the rigid body that feet is on by applying its angular velocity
            // to the character.
            // This algorithm takes only the rotation to the XZ plane into account.
            // This makes things easier. While on a platform character does not
            // have unwanted vertical deviations.

            // Ignore all the axis about feelt exept vertical one.
            if (groundRigidBody != null && 
                (groundRigidBody.InverseMass == 0) &&
                (Math.Abs(groundAngularVelocity.Y) > 0))
            {
                // Only the ground's spin about the vertical axis is passed on, scaled down by the
                // foot friction.
                Vector3 characterAngularVelocity = new Vector3(0,
                    groundAngularVelocity.Y, 0);

                characterAngularVelocity *= GetFootFriction(groundRigidBody, surfaceNormal);

                // The character is rotated by changing its orientation directly, not through its
                // angular velocity.
                rigidBody.Orientation = QuaternionExtension.GetNewOrientation(
                    rigidBody.Orientation, characterAngularVelocity, elapsedTime);
            }
        }

        /// <summary>
        /// Sets and gets movement vector for the character.
        /// </summary>
        public Vector3 MovementVector
        {
            get { return movementVector; }
            set { movementVector = value; }
        }


        /// <summary>
        /// Makes the character jump with the given power.
        /// </summary>
        public bool Jump(float jumpPower)
        {
            // A jump is accepted only when the character was on ground at the last contact pass. A
            // rejected call clears any pending jump.
            if (groundRigidBody != null && jumpDone)
            {
                timeFromJump = 0;
                jump = jumpPower;
                return true;
            }
            jump = 0;
            return false;
        }

        #endregion

        #region IContactGenerator Members

        public void AddContact(IContactRegistry contactRegistry)
        {
            // Remember the previous interpentrating best 
            // feet contact to be able to calculate angular
            // velocity if contact is not generated anymore.
            bestPenetration = Single.MinValue;

            // Reset the information from the previous collision test.
            previousFrameOnTheGround = !(groundRigidBody == null);
            // Ground state is rebuilt on each contact pass. When no ray produces a hit,
            // groundRigidBody stays null until the next pass.
            groundRigidBody = null;

            // Calculate ray start and end points.    

            Vector3 start = rigidBody.Position + new Vector3(0,
                rayLength + characterWidth/2, 0);
            // Each ray starts characterWidth/2 above the position plus rayLength, and ends
            // characterWidth below the position.
            Vector3 end = 
                rigidBody.Position - new Vector3(0, characterWidth, 0);

            // Search for contacts with all 4 rays.
            if (rayWidth > Single.Epsilon)
            {
                for (int i = 0; i < rayOffsets.Length; i++)
                {
                    // Offsets of ±1 on X and Z, scaled by half of rayWidth, place the four rays at
                    // the corners of a square rayWidth wide.
                    LimitedRay ray = LimitedRay.GetNewInstance(start + rayOffsets[i] * rayWidth * 0.5f,
                        end + rayOffsets[i] * rayWidth * 0.5f);
                    AddContactForRay(contactRegistry, ray);
                }
            }
            else // Only on ray
            {
                LimitedRay ray = LimitedRay.GetNewInstance(start, end);
                AddContactForRay(contactRegistry, ray);
            }
        }

        /// <summary>
        /// Adds contact for starting and end points of the ray.
        /// </summary>
        private void AddContactForRay(IContactRegistry contactRegistry, 
            LimitedRay ray)
        {
            // The character's own body is in the exceptions list, so the rays never hit it.
            RayCastResult rayCastResult = world.GetRayCastResult(ray, exceptions);
            if (rayCastResult != null)
            {
                // This is the hit height above the ray end, minus characterWidth. For example,
                // with the end at y = -0.8, width 0.8 and a hit at y = 0.1, the penetration is 0.1
                // - (-0.8) - 0.8 = 0.1.
                float penetration = rayCastResult.Position.Y - ray.End.Y -
                    characterWidth;

                if (penetration > 0)
                {
                    // Select the deepest penetration.
                    if (penetration > bestPenetration)
                    {
                        bestPenetration = penetration;
                        // If there were other contacts with better penetration,
                        // velocity calculations may be made wrongly.
                        groundRigidBody = rayCastResult.RigidBody;                                                
                    }

                    // Set surface normal.
                    surfaceNormal = Vector3.Normalize(rayCastResult.Normal);

                    // Set contact normal.
                    Vector3 contactNormal = Vector3.Up;
                    // Against an infinite-mass body the contact pushes straight up, so a static
                    // slope does not push the character sideways. Movable bodies use the surface
                    // normal.
                    if (rayCastResult.RigidBody.HasFiniteMass)
                        contactNormal = rayCastResult.Normal;

                    Vector3 feetContactPosition = rayCastResult.Position;

                    float friction = GetFootFriction(rayCastResult.RigidBody, rayCastResult.Normal);

                    Contact contact = Contact.GetNewInstance(rigidBody,
                        rayCastResult.RigidBody,
                        feetContactPosition,
                        contactNormal,
                        penetration,
                        friction,
                        rayCastResult.RigidBody.Restitution);

                    // The feet's own material is used for friction lookups instead of the body's
                    // material, which has friction 0.
                    contact.materialIds[0] = feetMaterialId;
                    contact.materialIds[1] = rayCastResult.RigidBody.MaterialId;
                    
                    // Add generated contact to contactRegistry
                    contactRegistry.AddContact(contact);
                }                
                else if (groundRigidBody == null)// Not a valid contact, but surface normal may still be used if this is first ragistered rigid body
                    // Penetration tolerance... while on a slope or small stair
                    if (penetration > -characterWidth / 10 || 
                    // Ray may not cast hit on a slope while going down and downSlope penetration tolerance is small,. Thus use previous state.
                    previousFrameOnTheGround)
                    {
                        // A near miss within a tenth of the width, or any hit after being grounded
                        // in the last frame, still counts as ground, but it creates no contact.
                        surfaceNormal = Vector3.Normalize(rayCastResult.Normal);
                        bestPenetration = 0;
                        groundRigidBody = rayCastResult.RigidBody;
                    }
            }
        }

        /// <summary>
        /// Calculates friction for rigid body taking account the slope of the surface.
        /// </summary>
        private float GetFootFriction(RigidBody rigidBody, Vector3 surfaceNormal)
        {
            // angle < 90 deg, cos(a) > 0
            float cos = MathHelper.Clamp(Vector3.Dot(Vector3.Up, surfaceNormal),
                0, 1);

            // Is in slopeSlidingAngle gradients?
            float angle = (float)Math.Acos(cos);
            // Below 45°, the friction is the square root of the body's friction. From 45° to 90°
            // it falls off linearly. For example, at 60° it is sqrt(1/3 × friction).
            if (angle < MathHelper.PiOver4)// Slope sliding angle
            {
                return (float)Math.Sqrt((1 * rigidBody.Friction));
            }
            else
            {
                // Friction decreases as the angle grows from 45 deg to 90 deg
                float friction = MathHelper.Clamp(1 - angle / MathHelper.PiOver2, 0, 1);
                return (float)Math.Sqrt((friction *
                    rigidBody.Friction));
            }
        }

        #endregion

        /// <summary>
        /// Initializes the character.
        /// </summary>
        private void Initialize()
        {
            // Zero friction and restitution stop the body's own material from affecting the feet
            // contacts. The body never sleeps, so it always keeps responding to movement input.
            rigidBody = new RigidBody();
            rigidBody.Friction = 0f;
            rigidBody.Restitution = 0f;
            rigidBody.CanSleep = false;
            rigidBody.LinearDamping = 0.7f;
            // Character always has a mass of 20 kg.
            rigidBody.Mass = 20;
            UpdateShape();
            // Excluding its own body keeps every ray cast from hitting the character itself.
            exceptions.Add(rigidBody);
        }

        /// <summary>
        /// Updates the shape of the character with the current width, height and raylength.
        /// Ideally should be called once before world update because of
        /// velocity adjustment in the world update.
        /// </summary>
        private void UpdateShape()
        {
            // A new shape object is created on every call, so the previous one is replaced, not
            // resized.
            rigidBody.CollisionShape = new CharacterCollisionShape(characterWidth,
                characterHeight, rayLength);
        }

        /// <summary>
        /// Checks whether there is something near the front vector that the character cannot climb.
        /// </summary>
        private void CheckForFrontObstruction()
        {
            // At first ray cast is casted from the height firstRayHeight
            // with respect to characte's height.
            // firstRayHeight is relative height of the ray. 0.0f is on the ground and 1.0f
            // is at the head of the character.
            Vector3 start = rigidBody.Position +
                new Vector3(0, rayLength + (characterHeight - rayLength) * firstRayHeight, 0);

            // Get character orientation without looking down.
            Vector3 front = Vector3.Transform(Vector3.UnitZ, 
                this.RigidBody.Orientation);

            // Ray reaches three quarters of the character's width forward.
            Vector3 end = start + front * (characterWidth * 0.75f);

            // Detect rigid bodies.
            LimitedRay ray = LimitedRay.GetNewInstance(start, end);
            // The upper ray is tried first. If it hits, the lower ray is not cast.
            RayCastResult result = world.GetRayCastResult(ray, exceptions);
            if (result != null)
            {
                isObstructed = true;
                obstructionRigidBody = result.RigidBody;
            }
            else // There is no obstruction for first ray.
            {
                // Make a new ray cast from the height secondRayHeight.
                start = rigidBody.Position +
                    new Vector3(0, rayLength +
                        (characterHeight - rayLength) * secondRayHeight, 0);
                // Both rays have the same forward reach, three quarters of the width, and differ
                // only in height.
                end = start + front * (characterWidth * 0.75f);

                // Detect rigid bodies.
                ray = LimitedRay.GetNewInstance(start, end);
                result = world.GetRayCastResult(ray, exceptions);
                if (result != null)
                {
                    isObstructed = true;
                    obstructionRigidBody = result.RigidBody;
                }
                else // There is no obstruction for both rays.
                {
                    // The state is cleared only when neither ray hits, so it always reflects the
                    // latest check.
                    isObstructed = false;
                    obstructionRigidBody = null;
                }
            }
        }
    }
}
