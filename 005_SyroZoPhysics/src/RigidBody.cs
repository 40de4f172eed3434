using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Utilities.Core;

namespace SyroZo.Physics
{
    /// <summary>
    /// Represents a rigid body which is a finite, unyielding body composed
    /// of a various number of constituent masses.
    /// </summary>
    /// <remarks>
    /// Essentially SyroZo uses rigit bodies, but also takes into account
    /// softbodies and characters, which are defined as corresponding to the
    /// rules of a rigit body.
    /// </remarks>
    public class RigidBody : IPositioned3D
    {
        /// <summary>
        /// This value is used as a threshold, for when a rigid body is detected
        /// to be at rest, and thus can be put to sleep so that it gets ignored
        /// for the actual physical simulation.
        /// </summary>
        private static float sleepEpsilon = 0.3f;

        /// <summary>
        /// Holds the inverse of the mass. It is more useful than the mass.
        /// </summary>
        private float inverseMass = 1;

        /// <summary>
        /// Holds the inverse of the inertia tensor in body space.
        /// </summary>
        private Matrix inverseInertiaTensor = Matrix.Identity;

        /// <summary>
        /// Holds the amount of motion of the body. This is a recency weighted
        /// average of kinetic energy (= 1/2*m*linearSpeedSq + 1/2*angularSpeedSquared).
        /// We use a exponentially weighted moving average, so recent frame motions
        /// count more than ones from a while back.
        /// </summary>
        private float motion = 10 * sleepEpsilon;

        /// <summary>
        /// Holds the amount of drag that is applied to linear motion.
        /// </summary>
        private float linearDamping = 0.99f;
        /// <summary>
        /// Holds the amount of drag that is applied to angular motion.
        /// </summary>
        private float angularDamping = 0.99f;

        /// <summary>
        /// Holds the position of the rigidbody.
        /// </summary>
        private Vector3 position = Vector3.Zero;

        /// <summary>
        /// Holds the orientation of the rigidbody.
        /// </summary>
        private Quaternion orientation = Quaternion.Identity;

        /// <summary>
        /// Holds the linear velocity in world space.
        /// </summary>
        private Vector3 linearVelocity = Vector3.Zero;

        /// <summary>
        /// Holds the angular velocity, or rotation, or the rigidbody in 
        /// world space
        /// </summary>
        private Vector3 angularVelocity = Vector3.Zero;

        /// <summary>
        /// Holds the inverse inertia tensor of the rigidbody in world space.
        /// </summary>
        /// <remarks>
        /// The inverse inertia tensor member is specified in the body space of
        /// the rigid body. However, in order to calculate a new angular velocity 
        /// following a torque application, the tensor must be in world space. The
        /// inverse inertia tensor therefore has to be transformed each frame from
        /// its local space to world space.
        /// </remarks>
        private Matrix inverseInertiaTensorWorld = Matrix.Identity;

        /// <summary>
        /// Determines weaher the physics engine should process the calculations
        /// or ignore this rigidbody.
        /// </summary>
        /// <remarks>
        /// For objects like stones, the engine should just assume they are at rest
        /// already and ignore until they get hit by another object. This isAwake
        /// member determines it.
        /// </remarks>
        private bool isAwake = true;

        /// <summary>
        /// Determines wheter the rigidbody is allowed to go asleep.
        /// </summary>
        private bool canSleep = true;

        /// <summary>
        /// Holds the world transformation matrix of the rigidbody.
        /// </summary>
        private Matrix worldTransformation = Matrix.Identity;

        /// <summary>
        /// Accumulates forces to be exerted on the rigidbody.
        /// </summary>
        private Vector3 forceAccum = Vector3.Zero;

        /// <summary>
        /// Accumulates torques to be exerted on the rigidbody.
        /// </summary>
        private Vector3 torqueAccum = Vector3.Zero;

        /// <summary>
        /// Holds an optional acceleration member. Usually this holds the
        /// gravity.
        /// </summary>
        private Vector3 acceleration = new Vector3(0, -9.8f, 0);

        /// <summary>
        /// Holds the last frame's acceleration which can be useful to 
        /// calulcate contact forces.
        /// </summary>
        private Vector3 lastFrameAcceleration = Vector3.Zero;

        /// <summary>
        /// Determines wheter the body is controlled by the user.
        /// </summary>
        /// <remarks>
        /// If this value is true, the physics engine does not alter the
        /// position of the body, but instead has to be positioned by the
        /// user-code. Collitions however are taken into account.
        /// </remarks>
        private bool isUserControlled;

        /// <summary>
        /// Determines the friction of the body.
        /// </summary>
        /// <remarks>
        /// This value cannot be negative and usually ranges from 0 to 1.
        /// </remarks>
        private float friction = 0.5f;

        /// <summary>
        /// Determines the restitution of the body.
        /// </summary>
        /// <remarks>
        /// This value cannot be negative and usually ranges from 0 to 1.</remarks>
        private float restitution = 0.5f;

        /// <summary>
        /// Determines the collision shape the body uses for collition detection.
        /// </summary>
        private CollisionShape collisionShape;

        /// <summary>
        /// Determines the collition category of the collision body. This is used to
        /// filter out collision calculations in the collision detection because two
        /// objects whose collition category doesn't match do not have to be examined
        /// for a collition.
        /// </summary>
        /// <remarks>
        /// See CollisionCategory
        /// </remarks>
        private uint collisionCategory = UInt32.MaxValue;

        /// <summary>
        /// Determines which material the body is made of.
        /// </summary>
        private string materialId;

        /// <summary>
        /// Initializes a new RigidBody.
        /// </summary>
        public RigidBody()
        {
        }

        /// <summary>
        /// Given an array of bits representing collition category of an
        /// body, this method can determine if two rigid bodies can collide
        /// takeing into account any layered collition filtering.
        /// </summary>
        /// <param name="rigidBody1">The first rigid body.</param>
        /// <param name="rigidBody2">The second rigid body.</param>
        /// <returns>True, if the two bodies can collide.</returns>
        public static bool CanCollide(RigidBody rigidBody1, RigidBody rigidBody2)
        {
            // We can't accept a contact between the same rigid body.
            if (rigidBody1 == rigidBody2)
            {
                // The same instance on both sides never collides with itself.
                return false;
            }

            // We can't accept a contact between two bodies that don't have collition shapes.
            if (rigidBody1.collisionShape == null || rigidBody2.collisionShape == null)
            {
                return false;
            }

            // We can't accept a contact between two bodies when neither of them can be pushed.
            if ((!rigidBody1.HasFiniteMass || rigidBody1.isUserControlled)
                && (!rigidBody2.HasFiniteMass || rigidBody2.IsUserControlled))
            {
                // Static or user-controlled bodies on both sides leave nothing for the resolver to
                // move, so the pair is skipped.
                return false;
            }

            // We can't accept a contact between two rigid bodies when they are not in
            // the same collition category.
            if ((rigidBody1.collisionCategory & rigidBody2.collisionCategory) == 0)
            {
                // The categories are bit masks: category 1 and category 2 share no bit and never
                // collide, while the default UInt32.MaxValue overlaps every nonzero mask.
                return false;
            }

            // A user-controlled body counts as simulating here even with infinite mass, so it can
            // keep the pair active while it is awake.
            bool body1CanSimulate = rigidBody1.HasFiniteMass || rigidBody1.isUserControlled;
            bool body2CanSimulate = rigidBody2.HasFiniteMass || rigidBody2.isUserControlled;

            // We can accept a contact under the following conditions either when:
            // - body1 is awake and body2 is not
            // - body1 is not awake and body2 is
            // - body1 is awake and body2 is awake
            if (body1CanSimulate && rigidBody1.isAwake
                || body2CanSimulate && rigidBody2.isAwake)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calculate the internal data from state data.
        /// </summary>
        /// <remarks>
        /// This iis called automattically before each simulation step. It is also
        /// called if the state of the rigidbody is changed by the user.
        /// </remarks>
        internal void CalculateDerivedData()
        {
            // Normalize the orientation, and update the matrices with the new
            // position and orientation
            orientation.Normalize();

            // Build the transformation matrix from the position and the 
            // orientation
            worldTransformation = MatrixExtension.CreateTransformation(orientation, position);

            // If there is a collision shape, invalidate it's bounding volume
            if (collisionShape != null)
            {
                // The bounding volume is invalidated on every call, not only when the pose
                // changed.
                collisionShape.InvalidateBoundingVolume();
            }

            if (collisionShape != null && HasFiniteMass)
            {
                // Caluclate the inverse inertia tensor in body space, and from this
                // calculate the inverse inertia tensor in world space.
                inverseInertiaTensor = collisionShape.GetInverseInertiaTensor(1.0f / inverseMass);
                MatrixExtension.ConvertBasis33(ref inverseInertiaTensor,
                    ref worldTransformation, out inverseInertiaTensorWorld);
            }
            else
            {
                // Static and shapeless bodies get an all-zero tensor, so torques and impulses
                // produce no rotation for them.
                inverseInertiaTensorWorld = inverseInertiaTensor = new Matrix();
            }

            // A NaN here usually comes from a bad orientation or position, and checking one
            // element stops it from spreading into later steps.
            if (float.IsNaN(worldTransformation.M11))
            { 
                throw new ApplicationException("WorldTransformation is NaN.");
            }
        }

        /// <summary>
        /// This method performs a step of the physics simulation for this rigid body.
        /// It also takes into account the setting of the rigidbody.
        /// </summary>
        /// <param name="duration">The amount of seconds passed in this simulation step.</param>
        internal void Integrate(float duration)
        {
            // Sleeping, static and user-controlled bodies are skipped entirely, and their
            // accumulators are not cleared here.
            if (!isAwake || !HasFiniteMass || isUserControlled)
            {
                return;
            }

            // Acceleration can't be set via properties, so just set it here.
            lastFrameAcceleration = acceleration;
            // The stored acceleration, gravity by default, is applied whatever the mass, and the
            // force is added on top as F times inverseMass.
            lastFrameAcceleration += forceAccum * inverseMass;

            // Also accelerate the angular velocity by the inertia tensor
            Vector3 angularAcceleration = Vector3.Transform(torqueAccum, inverseInertiaTensorWorld);

            // Update the linear and angular velocity according to
            // (new) = (current) + acceleration * deltaTime
            linearVelocity += lastFrameAcceleration * duration;
            angularVelocity += angularAcceleration * duration;

            // Apply adamping
            linearVelocity *= (float)Math.Pow(linearDamping, duration);
            // Damping is raised to the power of the duration so the result does not depend on step
            // size: 0.99 per second gives about 0.995 over a 0.5 s step.
            angularVelocity *= (float)Math.Pow(angularDamping, duration);

            // Update the linar position and oritentation according to
            // (new) = (current) + velocity * deltaTime
            position += linearVelocity * duration;

            // Use the old orientation and continue with the math from there.
            orientation = QuaternionExtension.GetNewOrientation(orientation,
                angularVelocity, duration);

            // Recalculate the derived data of the rigidbody.
            CalculateDerivedData();

            // Clear the accumulators, as they were only used for the current
            // frame.
            ClearAccumulators();

            // Update the rigidbodies sleep state.
            UpdateSleepState(duration);
        }

        /// <summary>
        /// Updates the rigidbodies sleep state.
        /// </summary>
        /// <param name="duration">The amount of seconds passed in this simulation step.</param>
        private void UpdateSleepState(float duration)
        {
            // A rigidbody can only fall asleep if allowed ot do so, thus....
            if (canSleep)
            {
                // Calculate the momentaneous movement of the body
                float currentMotion = Vector3.Dot(linearVelocity, linearVelocity) +
                    Vector3.Dot(angularVelocity, angularVelocity);

                // Update the motion of the body
                float bias = (float)Math.Pow(0.5, duration);

                // Recency weight the average motion so that recent motions count more
                motion = bias * motion + (1 - bias) * currentMotion;

                // Determine if not body moves sufficently enough to make it go to sleep
                if (motion < sleepEpsilon)
                {
                    // Going through the property also zeroes both velocities.
                    IsAwake = false;
                }
                else if (motion > 10 * sleepEpsilon)
                {
                    // Capping the average at 10 * sleepEpsilon means a body that stops after
                    // moving fast reaches sleep in bounded time instead of taking ages to decay.
                    motion = 10 * sleepEpsilon;
                }
            }
        }

        #region State

        /// <summary>
        /// Gets or sets the mass of the rigidbody.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The mass must be bigger than zero.
        /// </exception>
        public float Mass
        {
            get
            {
                if (inverseMass == 0)
                {
                    // An inverse mass of zero means infinite mass and is reported as
                    // float.MaxValue.
                    return float.MaxValue;
                }
                else
                {
                    return 1 / (float)inverseMass;
                }
            }
            set
            {
                // Zero or negative masses are rejected; infinite mass can only be set through
                // InverseMass = 0.
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("Mass",
                        "The mass may not be equal to or less than 0.");
                }

                inverseMass = (1 / (float)value);
            }
        }

        /// <summary>
        /// Gets or sets the inverse mass of the rigidbody.
        /// </summary>
        /// <exception cref="ArgumentOutOfRangeException">
        /// The inverse mass must be equal to or bigger than zero.
        /// </exception>
        public float InverseMass
        {
            get { return inverseMass; }
            set 
            {
                // Zero is allowed and makes the body static (HasFiniteMass becomes false).
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("InverseMass",
                        "The inverse mass may not be less than 0.");
                }

                inverseMass = value;
            }
        }

        /// <summary>
        /// Gets if the rigidbody has finite mass.
        /// </summary>
        public bool HasFiniteMass
        {
            get { return inverseMass > 0; }
        }

        /// <summary>
        /// Gets or sets if the rigidbody is controlled by the user.
        /// </summary>
        public bool IsUserControlled
        {
            get { return isUserControlled; }
            set { isUserControlled = value; }
        }

        /// <summary>
        /// Gets if the rigidbody can be pushed by other dynamic objects.
        /// </summary>
        public bool CanBePushed
        {
            get { return HasFiniteMass && !isUserControlled; }
        }

        /// <summary>
        /// Gets the inverted inertia tensor in body space.
        /// </summary>
        public Matrix InverseInertiaTensor
        {
            get { return inverseInertiaTensor; }
        }

        /// <summary>
        /// Gets the inverted inertia tensor in world space.
        /// </summary>
        public Matrix InverseInertiaTensorWorld
        {
            get { return inverseInertiaTensorWorld; }
        }

        /// <summary>
        /// Gets or sets the linear damping of the object.
        /// </summary>
        public float LinearDamping
        {
            get { return linearDamping; }
            set { linearDamping = value; }
        }

        /// <summary>
        /// Gets or sets the angular damping of the object.
        /// </summary>
        public float AngularDamping
        { 
            get { return angularDamping; }
            set { angularDamping = value; }
        }

        /// <summary>
        /// Gets or sets the position of the rigid body.
        /// </summary>
        /// <remarks>
        /// When setting this value, the rigid body needs to calculate its inertia
        /// tensor again.
        /// </remarks>
        public Vector3 Position
        {
            get { return position; }
            set 
            {
                // Only the bounding volume is invalidated; the world transformation keeps the old
                // pose until CalculateDerivedData runs.
                position = value;

                if (collisionShape != null)
                {
                    collisionShape.InvalidateBoundingVolume();
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation of the rigid body.
        /// </summary>
        /// <remarks>
        /// When setting this value, the rigid body needs to calculate its inertia
        /// tensor again.
        /// </remarks>
        public Quaternion Orientation
        {
            get { return orientation; }
            set 
            {
                // If the assigned Orientation is series error, throw an exception.
                if (float.IsNaN(value.X))
                {
                    throw new ApplicationException("value is NaN.");
                }

                // If the assigned quaternion is too small to be nomalized, throw an
                // exception.
                if (value.Length() < float.Epsilon)
                {
                    throw new ApplicationException("Orientation is too small.");
                }

                orientation = value;

                // Normallize the orientation so it doens'tmess anything up
                if (orientation.Length() <= float.Epsilon)
                {
                    orientation = Quaternion.Identity;
                }
                else
                {
                    orientation.Normalize();
                }

                if (collisionShape != null)
                {
                    collisionShape.InvalidateBoundingVolume();
                }
            }
        }

        /// <summary>
        /// Gets or sets the world transformation matrix of the rigid body.
        /// </summary>
        public Matrix WorldTransformation
        {
            get { return worldTransformation; }
            set
            {
                worldTransformation = value;

                Vector3 scale;
                // Decompose writes the orientation and position fields directly, bypassing the NaN
                // and length checks of the Orientation setter.
                worldTransformation.Decompose(out scale, out orientation, out position);

                // The scale is taken out of the matrix and then dropped, but worldTransformation
                // itself keeps any scale that was passed in.
                VerifyScale(scale);

                if (collisionShape != null)
                {
                    collisionShape.InvalidateBoundingVolume();
                }
            }
        }

        /// <summary>
        /// Verifies if the scale of the object is valid. Currently every scale
        /// is accepted.
        /// </summary>
        /// <param name="scale">The rigid bodies world transformation scale.</param>
        private void VerifyScale(Vector3 scale)
        {
        }

        /// <summary>
        /// Sets a new translation and oritentation of the rigib body.
        /// </summary>
        /// <param name="newPosition">The new position of the rigib body.</param>
        /// <param name="newOrientation">The new orientation of the rigib body.</param>
        /// <param name="elapsedTime">The duration by which the components have been updated.</param>
        ///  <remarks>
        /// Please note that update elapsedTime is in seconds. This means if you update the
        /// components ones per second, you need to pass 1 as elapsedTime. If update every 
        /// half second, pass 0.5 as value for elapsedTime.
        /// </remarks>
        public void SetTransformation(Vector3 newPosition, Quaternion newOrientation,
            float elapsedTime)
        {
            // Calculate the velcitiy
            if (elapsedTime > float.Epsilon)
            {
                // For user-driven bodies the velocity is taken from the change in position: moving
                // 2 units in 0.5 s gives 4 units per second.
                linearVelocity = (newPosition - position) / elapsedTime;
            }
            else
            {
                linearVelocity = Vector3.Zero;
            }

            // Update the position
            position = newPosition;

            // Calculate the angular reotation speed.
            if (elapsedTime > float.Epsilon)
            {
                // This uses the relation that the quaternion derivative equals half of omega times
                // q, so omega is 2 times dq times the inverse of q; only the vector part is kept.
                Quaternion orientDelta = (newOrientation - orientation) * 2;
                orientDelta = Quaternion.Divide(orientDelta, orientation);
                angularVelocity = (new Vector3(orientDelta.X,
                    orientDelta.Y, orientDelta.Z)) / elapsedTime;
            }
            else
            {
                angularVelocity = Vector3.Zero;
            }

            // Update the orientation
            orientation = newOrientation;

            // As with Position, the world transformation is not rebuilt here.
            if (collisionShape != null)
            {
                collisionShape.InvalidateBoundingVolume();
            }
        }

        /// <summary>
        /// Gets or sets the linear velocity of the rigidbody in world space.
        /// </summary>
        public Vector3 LinearVelocity
        {
            get { return linearVelocity; }
            set { linearVelocity = value; }
        }

        /// <summary>
        /// Gets or sets the angular velocity of the rigidbody in world space.
        /// </summary>
        public Vector3 AngularVelocity
        {
            get { return angularVelocity; }
            set { angularVelocity = value; }
        }


        /// <summary>
        /// Gets or sets if the rigidbody is awake.
        /// </summary>
        public bool IsAwake
        {
            get { return isAwake; }
            set
            {
                if (value)
                {
                    isAwake = true;

                    // Add a bit of motion to avoid it faling asleep immediately.
                    motion = sleepEpsilon * 2;
                }
                else
                {
                    isAwake = false;

                    // A body put to sleep keeps no velocity, so it does not drift when it wakes
                    // again.
                    linearVelocity = Vector3.Zero;
                    angularVelocity = Vector3.Zero;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the rigidbody is allowed to go to sleep.
        /// </summary>
        public bool CanSleep
        {
            get { return canSleep; }
            set 
            { 
                canSleep = value;
                
                // Turning sleep off also wakes a body that is asleep now, so it cannot stay stuck
                // asleep.
                if(!canSleep && !isAwake)
                {
                    IsAwake = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the friction of the body.
        /// </summary>
        public float Friction
        {
            get { return friction; }
            set { friction = value; }
        }

        /// <summary>
        /// Gets or sets the restitution, or the coefficint of restitution, of
        /// the body.
        /// </summary>
        /// <remarks>
        /// See http://en.wikipedia.org/wiki/Restitution
        /// </remarks>
        public float Restitution
        {
            get { return restitution; } 
            set { restitution = value; }
        }
        #endregion

        /// <summary>
        /// Gets the acceleration from the last frame.
        /// </summary>
        public Vector3 LastFrameAcceleration
        {
            get { return lastFrameAcceleration; }
        }

        /// <summary>
        /// Converts a point in world space to a point in the rigid bodies local space.
        /// </summary>
        /// <param name="point">A point in world space.</param>
        /// <returns>A point relative in the rigid bodies local space.</returns>
        public Vector3 GetPointInLocalSpace(Vector3 point)
        {
            // The world transformation is inverted on every call; callers that convert many points
            // could invert it once themselves.
            return Vector3.Transform(point, Matrix.Invert(worldTransformation));
        }

        /// <summary>
        /// Converts a point in the rigid bodies local space to a point in world space.
        /// </summary>
        /// <param name="point">A point in the rigid bodies local space.</param>
        /// <returns>A point relative to world space.</returns>
        public Vector3 GetPointInWorldSpace(Vector3 point)
        {
            return Vector3.Transform(point, worldTransformation);
        }

        /// <summary>
        /// Returns the velocity of the rigid body at a certain point in world space.
        /// </summary>
        /// <param name="point">A point in world space.</param>
        /// <returns>The relative velocity at the landmark.</returns>
        public Vector3 GetVelocityAtPoint(Vector3 point)
        {
            // Convert the rotation speed to a speed bigger the farther away
            // the point is.
            Vector3 newVelocity = Vector3.Cross(angularVelocity, point);

            // Calculate the new speed of the body due to non-rotation.
            newVelocity += linearVelocity;

            return newVelocity;
        }

        #region Forces, Torques and Impulses

        /// <summary>
        /// Resets the force and torque accumulators so the rigidbody isn't affected by the
        /// theses any more. This is called every frame in integrate to make sure no un-used
        /// torques will be left over.
        /// </summary>
        internal void ClearAccumulators()
        {
            forceAccum = Vector3.Zero;
            torqueAccum = Vector3.Zero;
        }

        /// <summary>
        /// Adds a force to the rigid body.
        /// </summary>
        /// <param name="force">The force to be exerted on the rigid body.</param>
        public void AddForce(Vector3 force)
        {
            forceAccum += force;
            // The field is set directly, so waking here leaves motion as it is, unlike the IsAwake
            // setter.
            isAwake = true;
        }

        /// <summary>
        /// Gives a point in world space and a force exerted on that point, this method
        /// adds the force to the rigid body and calcualtes and adds the torque that results from
        /// applying the force at a point away from the body's center.
        /// </summary>
        /// <param name="force">The force that is exerted on the point in world space.</param>
        /// <param name="point">A point in world space where the force takes effect.</param>
        public void AddForceAtPoint(Vector3 force, Vector3 point)
        {
            Vector3 tangentialPoint = point;

            // The torque arm is measured from the body position, which is taken as the center of
            // mass.
            tangentialPoint -= position;

            forceAccum += force;
            torqueAccum += Vector3.Cross(tangentialPoint, force);

            isAwake = true;
        }

        /// <summary>
        /// Adds a torque to the rigidbody.
        /// </summary>
        /// <param name="torque">The torque value.</param>
        public void AddTorque(Vector3 torque)
        {
            // As in AddForce, the field is set directly, so waking here leaves motion as it is.
            torqueAccum += torque;
            isAwake = true;
        }

        /// <summary>
        /// Adds a impulse at a certain point of the rigid body.
        /// </summary>
        /// <param name="impulse">The impulse force to be exerted on the rigid body.</param>
        /// <param name="point">The point where the impulse force gets exerted.</param>
        /// <remarks>
        /// Impulses must be in world space, so any impulse in the body coordinates needs 
        /// to be converted with Matrix.Transform.
        /// </remarks>
        public void AddImpulseAtPoint(Vector3 impulse, Vector3 point)
        {
            if (HasFiniteMass)
            {
                Vector3 tangentialVelocityChange = impulse;
                tangentialVelocityChange *= inverseMass;
                // The point is used as the lever arm directly, so callers must pass an offset from
                // the center, not a world position.
                Vector3 rotationChangeTorque = Vector3.Cross(point, impulse);
                // For a static body the method already does nothing, so the all-zero world tensor
                // never gets used here.
                Vector3 rotationChange = rotationChangeTorque.Transform33(inverseInertiaTensorWorld);

                // Add the velocity and inertia changes to the linear and angular velocity.
                linearVelocity += tangentialVelocityChange;
                angularVelocity += rotationChange;
            }
        }

        /// <summary>
        /// Adds a impulse at a certain point of the rigid body.
        /// </summary>
        /// <param name="impulse">The impulse force to be exerted on the rigid body.</param>
        /// <param name="point">The point where the impulse force gets exerted.</param>
        /// <param name="velocityChange">Output. The velocity change of the impulse.</param>
        /// <param name="rotationChange">Output. The inertia change of the impulse.</param>
        /// <remarks>
        /// Impulses must be in world space, so any impulse in the body coordinates needs 
        /// to be converted with Matrix.Transform.
        /// </remarks>
        public void AddImpulseAtPoint(Vector3 impulse, Vector3 point, out Vector3 velocityChange,
            out Vector3 rotationChange)
        {
            // When this rigid body is not static, the velocity and inertia changes are calculated.
            if (HasFiniteMass)
            {
                velocityChange = impulse * inverseMass;
                Vector3 rotationChangeHelper = Vector3.Cross(point, impulse);
                rotationChange = rotationChangeHelper.Transform33(inverseInertiaTensorWorld);

                // Add the velocity and inertia changes to the linear and angular velocity.
                linearVelocity += velocityChange;
                angularVelocity += rotationChange;
            }
            else
            {
                // The out values must be set on every path, so static bodies report zero changes.
                velocityChange = Vector3.Zero;
                rotationChange = Vector3.Zero;
            }
        }

        /// <summary>
        /// Adds an impuls directly to the rigidbody, without modifying it aggular speed.
        /// </summary>
        /// <param name="impulse">The impuls to be exerted on the rigid body.</param>
        public void AddImpulse(Vector3 impulse)
        {
            if (HasFiniteMass)
            {
                Vector3 tangentialVelocityChange = impulse * inverseMass;

                // Add the velocity change to the linear velocity.
                linearVelocity += tangentialVelocityChange;
            }
        }

        #endregion
        #region Misc

        /// <summary>
        /// Gets or sets the acceleration of the rigid body.
        /// </summary>
        /// <remarks>
        /// Since this value is held constant throughout the simulation, it usually
        /// holds the influence of the gravity on the body.
        /// </remarks>
        public Vector3 Acceleration
        {
            get { return acceleration; }
            set { acceleration = value; }
        }

        /// <summary>
        /// Gets or sets the collision shape of the rigid body.
        /// </summary>
        /// <remarks>
        /// A rigid body can have one CollitionShape. SyroZo natively even supports
        /// compound shapes.
        /// </remarks>
        public CollisionShape CollisionShape
        {
            get { return collisionShape; }
            set 
            { 
                collisionShape = value;

                if (collisionShape != null)
                {
                    collisionShape.InvalidateBoundingVolume();
                }
            }
        }

        /// <summary>
        /// Gets or sets the collition category of the rigid body.
        /// </summary>
        /// <remarks>
        /// If two rigid bodies' collition cateogies don't match (using and-bitwise operation),
        /// the point-wise collition detection is assumed and doesn't run.
        /// </remarks>
        public uint CollisionCategory
        {
            get { return collisionCategory; }
            set { collisionCategory = value; }
        }

        /// <summary>
        /// Gets or sets the id of the material the body is made of.
        /// </summary>
        public string MaterialId
        {
            get { return materialId; }
            set { materialId = value; }
        }

        #endregion
    }
}
