/*
 * Holds one contact between two rigid bodies and resolves it, first by impulse and then by moving
 * the bodies apart. Instances come from a static pool through GetNewInstance and are handed out
 * again after ReleaseAllInstances resets the count, so no contact may be kept past that reset.
 * CalculateInternals must run before ApplyVelocityChange or ApplyPositionChange. It drops
 * immovable bodies, may swap the pair so that slot 0 moves, and computes the frame, relative
 * positions, closing velocity and target velocity change those methods read. In the contact frame,
 * X is the normal and Y and Z are tangents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;

namespace SyroZo.Physics
{
    public class Contact
    {
        #region Instantiation Methods
        // Use instance pooling to minimize garbage. This list contains all contact instances. Though it must be
        // ensured that only instances that are no longer in use are returned to be reused by new contacts.
        private static List<Contact> instaces = new List<Contact>();
        // Contains the number of instances used in the current frame.
        private static int usedInstances = 0;
        // This only clears the count. Instances are never returned to memory for garbage collection to dispose of,
        // without having to reallocate memory to create new instances if they are needed again.
        public static void ReleaseAllInstances()
        {
            usedInstances = 0;
        }
        /// <summary>
        /// Overwrites the bodies, point, normal, penetration, friction and restitution of a pooled
        /// instance. Other fields, such as materialIds and IsHighPriority, keep values from the
        /// instance's previous use until they are set again.
        /// </summary>
        public static Contact GetNewInstance(RigidBody body1, RigidBody body2,
            Vector3 contactPoint, Vector3 contactNormal, float penetration, float friction, float restitution)
        {
            Contact contact = GetInstanceFromBuffer();
            contact.originalRigidBodies[0] = contact.rigidBodies[0] = body1;
            contact.originalRigidBodies[1] = contact.rigidBodies[1] = body2;
            contact.contactPoint = contactPoint;
            contact.contactNormal = contactNormal;
            contact.penetration = penetration;
            contact.friction = friction;
            contact.restitution = restitution;
            return contact;
        }
        private static Contact GetInstanceFromBuffer()
        {
            Contact contact = null;
            int instancesCount = instaces.Count;
            // Example: with 3 pooled and 3 in use, a new Contact is allocated and appended,
            // leaving 4 pooled and 4 in use. After ReleaseAllInstances, the next call returns the
            // instance at index 0 again.
            if (instancesCount > usedInstances)
            {
                contact = instaces[usedInstances];
                usedInstances++;
            }
            else // If there aren't enough pooled contacts, allocate a new contact.
            {
                contact = new Contact();
                instaces.Add(contact);
                usedInstances++;
            }
            return contact;
        }
        #endregion

        #region Members & Properties
        private float friction;
        private float restitution;
        
        internal Vector3 contactPoint;
        internal Vector3 contactNormal;
        internal float penetration;

        /// <summary>
        /// The working pair. A slot becomes null when its body is immovable, and the slots are
        /// swapped so that slot 0 holds a body that moves.
        /// </summary>
        internal RigidBody[] rigidBodies = new RigidBody[2];
        /// <summary>
        /// Both bodies as given, never set to null, but swapped together with rigidBodies so that
        /// the two arrays keep the same order.
        /// </summary>
        internal RigidBody[] originalRigidBodies = new RigidBody[2];

        internal string[] materialIds = new string[2];

        /// <summary>
        /// Rotation from the contact frame to world space, with normal, tangent and binormal as its
        /// three axes.
        /// </summary>
        internal Matrix contactToWorld;
        /// <summary>
        /// Body 0's velocity at the contact point minus body 1's, in the contact frame. X is the
        /// component along the normal.
        /// </summary>
        internal Vector3 contactVelocity;
        /// <summary>
        /// The change in normal velocity that the impulse aims for, set by
        /// CalculateDesiredDeltaVelocity.
        /// </summary>
        internal float desiredDeltaVelocity;
        /// <summary>
        /// Contact point relative to each body's position. Slot 1 is updated only when body 1 is
        /// present.
        /// </summary>
        internal Vector3[] relativeContactPosition = new Vector3[2];

        /// <summary>
        /// Per-body scratch values for ApplyPositionChange, overwritten on each call.
        /// </summary>
        private float[] angularMove = new float[2];
        private float[] linearMove = new float[2];
        private float[] linearInertia = new float[2];
        private float[] angularInertia = new float[2];

        private bool isHighPriority;
        #endregion

        #region Constructors
        private Contact()
        {

        }

        private Contact(RigidBody body1, RigidBody body2, Vector3 contactPoint, 
            Vector3 contactNormal, float penetration, float friction, float restitution)
        {
            originalRigidBodies[0] = rigidBodies[0] = body1;
            originalRigidBodies[1] = rigidBodies[1] = body2;
            this.contactPoint = contactPoint;
            this.contactNormal = contactNormal;
            this.penetration = penetration;
            this.friction = friction;
            this.restitution = restitution;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Reads both slots, so it must run while both bodies are present, before
        /// CalculateInternals may null an immovable one. SwapBodies afterwards keeps these ids
        /// aligned with the bodies.
        /// </summary>
        internal void GetMaterialIdsFromBodies()
        {
            materialIds[0] = rigidBodies[0].MaterialId;
            materialIds[1] = rigidBodies[1].MaterialId;
        }
        public bool IsHighPriority
        {
            get
            {
                return isHighPriority;
            }
            set
            {
                isHighPriority = value;
            }
        }
        
        /// <summary>
        /// The order matters. RemoveImmovableBody can swap the bodies and flip the normal, the
        /// basis is built from that normal, and the local velocities need both the basis and the
        /// relative positions.
        /// </summary>
        public void CalculateInternals(float duration)
        {
            RemoveImmovableBody();
            CalculateContactBasis();
            relativeContactPosition[0] = contactPoint - rigidBodies[0].Position;
            if (rigidBodies[1] != null)
            {
                relativeContactPosition[1] = contactPoint - rigidBodies[1].Position;
            }
            contactVelocity = CalculateLocalVelocity(0, duration);
            if (rigidBodies[1] != null)
            {
                contactVelocity -= CalculateLocalVelocity(1, duration);
            }
            CalculateDesiredDeltaVelocity(duration);
        }
        private void RemoveImmovableBody()
        {
            // A body with infinite mass is dropped unless it is user-controlled. A user-controlled
            // body stays in place, so its velocity still counts in the contact velocity.
            if (rigidBodies[0] != null && !rigidBodies[0].HasFiniteMass && !rigidBodies[0].IsUserControlled)
            {
                rigidBodies[0] = null;
            }
            if (rigidBodies[1] != null && !rigidBodies[1].HasFiniteMass && !rigidBodies[1].IsUserControlled)
            {
                rigidBodies[1] = null;
            }
            // Example: body1 is a static floor and body2 a box. Slot 0 becomes null, so the swap
            // moves the box into slot 0 and flips the normal. A user-controlled body in slot 0 is
            // also moved to slot 1, where impulses and position moves skip it.
            if (rigidBodies[0] == null || rigidBodies[0].IsUserControlled)
            {
                SwapBodies();
            }
            if (rigidBodies[0] == null)
            {
                // Reached when neither body can move, for example two immovable bodies.
                throw new InvalidOperationException("Both bodies in this contact are NULL.");
            }            
        }     
        /// <summary>
        /// Negating the normal keeps its direction consistent with the new body order. Original
        /// bodies and material ids swap too, so all slot-indexed data still lines up.
        /// </summary>
        private void SwapBodies()
        {        
            contactNormal *= -1;
            RigidBody rb = rigidBodies[0];
            rigidBodies[0] = rigidBodies[1];
            rigidBodies[1] = rb;
            rb = originalRigidBodies[0];
            originalRigidBodies[0] = originalRigidBodies[1];
            originalRigidBodies[1] = rb;
            string material = materialIds[0];
            materialIds[0] = materialIds[1];
            materialIds[1] = material;
        }
        internal void MatchAwakeState()
        {
            if (rigidBodies[1] == null)
            {
                return;
            }
            bool isAwake1 = rigidBodies[0].IsAwake;
            bool isAwake2 = rigidBodies[1].IsAwake;
            // When exactly one body is awake, the sleeping one is woken. Nothing changes when both
            // are awake, when both are asleep, or when only one body remains.
            if (isAwake1 ^ isAwake2)
            {
                if (isAwake1)
                {
                    rigidBodies[1].IsAwake = true;
                }
                else
                {
                    rigidBodies[0].IsAwake = true;
                }
            }
        }
        internal void CalculateDesiredDeltaVelocity(float duration)
        {           
            // velocityFromAcc is the normal speed that last frame's acceleration alone adds over
            // this step, taken as body 0 minus body 1. A user-controlled body 1 is left out.
            float velocityFromAcc = 0;
            if (rigidBodies[0].IsAwake)
            {               
                velocityFromAcc = Vector3.Dot(rigidBodies[0].LastFrameAcceleration * duration, contactNormal);
            }
            if (rigidBodies[1] != null && !rigidBodies[1].IsUserControlled && rigidBodies[1].IsAwake)
            {                        
                velocityFromAcc -= Vector3.Dot(rigidBodies[1].LastFrameAcceleration * duration, contactNormal);
            }
            float thisRestitution = restitution;
            float thresHoldVelocityFroRestitution = System.Math.Abs(velocityFromAcc) * 1.5f;            
            // Restitution is turned off when the normal speed is under 1.5 times that amount.
            // Example: vx = -4, velocityFromAcc = -0.1, restitution 0.5. The threshold 0.15 is
            // exceeded, so desired = 4 - 0.5·(-4 + 0.1) = 5.95. With vx = -0.1 the speed falls
            // below the threshold, so desired = 0.1.
            if (System.Math.Abs(contactVelocity.X) < thresHoldVelocityFroRestitution)
            {                
                thisRestitution = 0;
            }
            desiredDeltaVelocity = -contactVelocity.X - thisRestitution * (contactVelocity.X - velocityFromAcc);
            
        }

        /// <summary>
        /// Gives the body's velocity at the contact point in the contact frame, using the transpose
        /// of contactToWorld as the inverse rotation.
        /// </summary>
        private Vector3 CalculateLocalVelocity(int bodyIndex, float duration)
        {                     
            RigidBody body = rigidBodies[bodyIndex];            
            Vector3 velocity = body.GetVelocityAtPoint(relativeContactPosition[bodyIndex]);
            velocity = velocity.TransformTranspose(contactToWorld);                    
            
            // Last frame's acceleration times duration is added only along the tangents. X is
            // cleared because the normal part is handled through velocityFromAcc.
            Vector3 accVelocity = body.LastFrameAcceleration * duration;
            accVelocity = accVelocity.TransformTransposeYZ(contactToWorld);            
            accVelocity.X = 0;               
            velocity += accVelocity;   
            return velocity;
        }
        private void CalculateContactBasis()
        {
            Vector3 tangent;
            // Starts from whichever of the world X or Y axes is less aligned with the normal, so
            // the cross product below does not vanish. Example: normal (0,1,0) picks (1,0,0),
            // giving binormal (0,0,-1) and tangent (1,0,0).
            if (System.Math.Abs(contactNormal.X) > System.Math.Abs(contactNormal.Y))
            {                
                tangent = new Vector3(0, 1, 0);
            }
            else
            {
                tangent = new Vector3(1, 0, 0);
            }            
            // The two cross products give a unit tangent and binormal, perpendicular to the normal
            // and to each other.
            Vector3 binormal = Vector3.Normalize(Vector3.Cross(contactNormal, tangent));
            tangent = Vector3.Normalize(Vector3.Cross(binormal, contactNormal));
            MatrixExtension.SetComponents(ref contactToWorld, contactNormal, tangent, binormal);            
        }
        /// <summary>
        /// Both arrays need length 2. Slot 1 of each is written only when body 1 exists and is not
        /// user-controlled, so callers must not read it otherwise.
        /// </summary>
        internal void ApplyVelocityChange(Vector3[] velocityChanges, Vector3[] rotationChanges)
        {
            Matrix inverseInertiaTensor0 = rigidBodies[0].InverseInertiaTensorWorld;
            Matrix inverseInertiaTensor1 = rigidBodies[1] == null ? default(Matrix) :
                                                                    rigidBodies[1].InverseInertiaTensorWorld;
            Vector3 impulseContact;
            // A friction of zero, within float.Epsilon, takes the normal-only impulse path.
            if (System.Math.Abs(friction) <= float.Epsilon)
            {                
                impulseContact = CalculateFrictionlessImpulse(ref inverseInertiaTensor0, ref inverseInertiaTensor1);                    
            }
            else
            {                    
                impulseContact = CalculateFrictionImpulse(ref inverseInertiaTensor0, ref inverseInertiaTensor1);
            }
            // Convert from the contact - coordinate frame to the world coordinates.
            Vector3 impulse = Vector3.TransformNormal(impulseContact, contactToWorld);
            
            // Body 0 receives the impulse and body 1 the equal and opposite impulse.
            rigidBodies[0].AddImpulseAtPoint(impulse, relativeContactPosition[0],
                                    out velocityChanges[0], out rotationChanges[0]);

            if (rigidBodies[1] != null && !rigidBodies[1].IsUserControlled)
            {              
                rigidBodies[1].AddImpulseAtPoint(-impulse, relativeContactPosition[1],
                                        out velocityChanges[1], out rotationChanges[1]);               
            }
        }
        private Vector3 CalculateFrictionlessImpulse(ref Matrix inverseInertiaTensor0, 
                                                        ref Matrix inverseInertiaTensor1)
        {
            Vector3 contactImpulse = new Vector3();
            // Computes the normal velocity change per unit normal impulse. For each body, r × n
            // goes through the inverse inertia, is crossed with r and projected on n, then inverse
            // mass is added. Example: one body with inverse mass 0.5, hit through its centre, has
            // no angular term, so a desired change of 5.95 needs an impulse of 11.9.
            Vector3 deltaVelocityWorld = Vector3.Cross(relativeContactPosition[0], contactNormal);
            deltaVelocityWorld = deltaVelocityWorld.Transform33(inverseInertiaTensor0);
            deltaVelocityWorld = Vector3.Cross(deltaVelocityWorld, relativeContactPosition[0]);
            float deltaVelocity = Vector3.Dot(deltaVelocityWorld, contactNormal);
            deltaVelocity += rigidBodies[0].InverseMass;

            if (rigidBodies[1] != null && !rigidBodies[1].IsUserControlled)
            {
                deltaVelocityWorld = Vector3.Cross(relativeContactPosition[1], contactNormal);
                deltaVelocityWorld = deltaVelocityWorld.Transform33(inverseInertiaTensor1);
                deltaVelocityWorld = Vector3.Cross(deltaVelocityWorld, relativeContactPosition[1]);
                deltaVelocity += Vector3.Dot(deltaVelocityWorld, contactNormal);
                deltaVelocity += rigidBodies[1].InverseMass;
            }
            contactImpulse.X = desiredDeltaVelocity / deltaVelocity;
            contactImpulse.Y = contactImpulse.Z = 0;
            return contactImpulse;
        }
        private Vector3 CalculateFrictionImpulse(ref Matrix inverseInertiaTensor0, 
                                                    ref Matrix inverseInertiaTensor1)
        {
            Vector3 contactImpulse;
            float inverseMass = rigidBodies[0].InverseMass;;
            // Builds the world-space matrix from impulse to velocity change, using each body's
            // angular term formed with Cross and CrossNegate on r. Body 1's term and inverse mass
            // are added only when body 1 takes part.
            Matrix inverseIntertiaCross = rigidBodies[0].InverseInertiaTensorWorld.Cross(relativeContactPosition[0]);
            inverseIntertiaCross = MatrixExtension.CrossNegate(relativeContactPosition[0], inverseIntertiaCross);
            if (rigidBodies[1] != null && !rigidBodies[1].IsUserControlled)
            {
                Matrix i2 = rigidBodies[1].InverseInertiaTensorWorld.Cross(relativeContactPosition[1]);
                i2 = MatrixExtension.CrossNegate(relativeContactPosition[1], i2);
                inverseIntertiaCross += i2;
                inverseMass += rigidBodies[1].InverseMass;
            }
            // Multiplying by contactToWorld and its transpose expresses the matrix in contact
            // coordinates.
            Matrix deltaVelWorld = contactToWorld.Transpose33();
            Matrix.Multiply(ref inverseIntertiaCross, ref deltaVelWorld, out deltaVelWorld);
            Matrix.Multiply(ref contactToWorld, ref deltaVelWorld, out deltaVelWorld);

            // Adds the combined inverse mass to every direction on the diagonal. M41 to M43 are
            // zeroed so the matrix carries no translation before Invert33.
            deltaVelWorld.M11 += inverseMass;
            deltaVelWorld.M22 += inverseMass;
            deltaVelWorld.M33 += inverseMass;
            deltaVelWorld.M41 = deltaVelWorld.M42 = deltaVelWorld.M43 = 0;
            Matrix impulseToDeltaVelocity = deltaVelWorld.Invert33();
           
            // Target velocities to kill.
            Vector3 killVelocities = new Vector3(desiredDeltaVelocity, -contactVelocity.Y, -contactVelocity.Z);
            // The impulse that would reach the desired normal change and cancel both tangent
            // velocities.
            contactImpulse = Vector3.Transform(killVelocities, impulseToDeltaVelocity);

            // Check if this will be a sticking itneraction or a sliding one.
            float planarImpulse = (float)System.Math.Sqrt(contactImpulse.Y * contactImpulse.Y + 
                                contactImpulse.Z * contactImpulse.Z);
            // If the tangent impulse exceeds friction times the normal impulse, friction cannot
            // hold and the contact slides. Example: an impulse of (10, 6, 8) with friction 0.5
            // gives planar 10 > 5.
            if (planarImpulse > contactImpulse.X * friction)
            {
                // Sliding contact.
                contactImpulse.Y = contactImpulse.Y / planarImpulse;
                contactImpulse.Z = contactImpulse.Z / planarImpulse;
                
                // For a sliding contact, the tangent impulse is friction times the normal impulse
                // along the unit tangent direction, (0.6, 0.8) in that example. The normal impulse
                // is solved again from entries M11 to M13, so the normal velocity change still
                // equals desiredDeltaVelocity.
                contactImpulse.X = deltaVelWorld.M11 + deltaVelWorld.M12 * friction * contactImpulse.Y + 
                                                        deltaVelWorld.M13 * friction * contactImpulse.Z;
                contactImpulse.X = desiredDeltaVelocity / contactImpulse.X;
                contactImpulse.Y *= (friction * contactImpulse.X);
                contactImpulse.Z *= (friction * contactImpulse.X);
            }
            return contactImpulse;
        }
        /// <summary>
        /// Pushes the bodies apart along the normal by the penetration argument, not the field. The
        /// move is shared between the bodies, and between translation and rotation, in proportion
        /// to each body's linear and angular inertia terms, with body 1 moving opposite to body 0.
        /// Output slots are written only for bodies that move.
        /// </summary>
        internal void ApplyPositionChange(Vector3[] linearChanges, Vector3[] angularChanges, float penetration)
        {        
            // Rotation is capped at 0.2 times the contact point's distance from the body position,
            // measured perpendicular to the normal. Any excess goes into translation.
            float angularLimit = 0.2f;
            float totalInertia = 0;            
            for (int i = 0; i < 2; i++)
            {
                if (rigidBodies[i] != null && !rigidBodies[i].IsUserControlled)
                {
                    Matrix inverseInertiaTensor = rigidBodies[i].InverseInertiaTensorWorld;
                    Vector3 angularInertiaWorld = Vector3.Cross(relativeContactPosition[i], contactNormal);
                    angularInertiaWorld = angularInertiaWorld.Transform33(inverseInertiaTensor);
                    angularInertiaWorld = Vector3.Cross(angularInertiaWorld, relativeContactPosition[i]);
                    angularInertia[i] = Vector3.Dot(angularInertiaWorld, contactNormal);
                    linearInertia[i] = rigidBodies[i].InverseMass;
                    totalInertia += linearInertia[i] + angularInertia[i];
                }
            }            
            for (int i = 0; i < 2; i++)
            {
                if (rigidBodies[i] != null && !rigidBodies[i].IsUserControlled)
                {
                    float sign = i == 0 ? 1 : -1;
                    // Example: one body, penetration 0.1, linear and angular terms both 1, so each
                    // gets 0.05. If the perpendicular distance is 0.1, the cap is 0.02, giving
                    // angular 0.02 and linear 0.08.
                    angularMove[i] = sign * penetration * (angularInertia[i] / totalInertia);
                    linearMove[i] = sign * penetration * (linearInertia[i] / totalInertia);
                    Vector3 projection = relativeContactPosition[i];
                    projection += contactNormal * Vector3.Dot(-relativeContactPosition[i], contactNormal);
                    float maxMagnitude = angularLimit * projection.Length();
                    if (angularMove[i] < -maxMagnitude)
                    {
                        float totalMove = angularMove[i] + linearMove[i];
                        angularMove[i] = -maxMagnitude;
                        linearMove[i] = totalMove - angularMove[i];
                    }
                    else if (angularMove[i] > maxMagnitude)
                    {
                        float totalMove = angularMove[i] + linearMove[i];
                        angularMove[i] = maxMagnitude;
                        linearMove[i] = totalMove - angularMove[i];
                    }
                    // A zero angular move skips the division by angularInertia, which can itself
                    // be zero.
                    if (angularMove[i] == 0)
                    {
                        angularChanges[i] = Vector3.Zero;
                    }
                    else
                    {
                        Vector3 targetAngularDirection = Vector3.Cross(relativeContactPosition[i], contactNormal);
                        Matrix inverseIntertiaTensor = rigidBodies[i].InverseInertiaTensorWorld;
                        // The rotation is the inverse inertia applied to r × n, scaled by the
                        // angular move per unit of angular inertia.
                        angularChanges[i] = targetAngularDirection.Transform33(inverseIntertiaTensor) * 
                                                                            (angularMove[i] / angularInertia[i]);
                    }
                    linearChanges[i] = contactNormal * linearMove[i];
                    Vector3 position = rigidBodies[i].Position;
                    position += contactNormal * linearMove[i];
                    rigidBodies[i].Position = position;
                    rigidBodies[i].Orientation = rigidBodies[i].Orientation.GetNewOrientation(angularChanges[i]);
                    // A sleeping body has its derived data recomputed here so that it reflects the
                    // new position and orientation.
                    if (!rigidBodies[i].IsAwake)
                    {
                        rigidBodies[i].CalculateDerivedData();
                    }                    
                }
            }
        }
        #endregion
    }
}
