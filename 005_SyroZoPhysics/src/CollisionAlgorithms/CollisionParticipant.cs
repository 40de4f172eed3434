using System.Collections.Generic;
using System.Linq;
using SyroZo.Physics.CollisionShapes;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionAlgorithms
{
    /// <summary>
    /// Temporary container for passing collision data to the collision algorithms.
    /// </summary>
    public class CollisionParticipant
    {
        // Shape of the participant.
        private CollisionShape shape;

        // Transformation matrix of the participant.
        private Matrix worldTransformation;

        // If the participant is a rigid body it is stored here.
        private RigidBody rigidBody;


        /// <summary>
        /// This pool is shared by every caller through a static field. An instance handed out stays
        /// valid only until ReleaseAllInstances, after which the next GetNewInstance hands the same
        /// object out again with its fields overwritten.
        /// </summary>
        private static List<CollisionParticipant> instaces =
            new List<CollisionParticipant>();
        private static int usedInstances = 0;

        /// <summary>
        /// This reads the shape and transform from the body, so the body must not be null.
        /// </summary>
        public static CollisionParticipant GetNewInstance(RigidBody rigidBody)
        {
            CollisionParticipant instace = GetInstanceFromBuffer();

            instace.rigidBody = rigidBody;
            instace.shape = rigidBody.CollisionShape;
            instace.worldTransformation =
                rigidBody.WorldTransformation;

            return instace;
        }

        /// <summary>
        /// This overload allows a null body, because nothing here dereferences it.
        /// </summary>
        public static CollisionParticipant GetNewInstance(
            RigidBody rigidBody, CollisionShape shape,
            Matrix worldTransformation)
        {
            CollisionParticipant instace = GetInstanceFromBuffer();

            instace.rigidBody = rigidBody;
            instace.shape = shape;
            instace.worldTransformation = worldTransformation;

            return instace;
        }

        public static void ReleaseAllInstances()
        {
            // Objects are not freed here. The pool only rewinds, and every instance is kept for
            // reuse.
            usedInstances = 0;
        }

        /// <summary>
        /// The pool only grows. Its size equals the most instances in use at once between two
        /// resets.
        /// </summary>
        private static CollisionParticipant GetInstanceFromBuffer()
        {
            CollisionParticipant instace = null;

            int availableInstances = instaces.Count;
            if (availableInstances > usedInstances) // Reuse previous instace from the buffer
            {
                instace = instaces[usedInstances];
                usedInstances++;
            }
            else // Create new
            {
                instace = new CollisionParticipant();
                instaces.Add(instace);
                usedInstances++;
            }
            return instace;
        }


        #region Construction

        private CollisionParticipant()
        {
        }

        /// <summary>
        /// Takes the shape and the transformation from the rigidBody if
        /// the method parameters are not specified
        /// </summary>
        /// <param name="rigidBody">Rigid body of the participant</param>
        public CollisionParticipant(RigidBody rigidBody)
        {
            this.rigidBody = rigidBody;
            this.shape = rigidBody.CollisionShape;
            this.worldTransformation = rigidBody.WorldTransformation;
        }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="shape">Shape of the participant</param>
        /// <param name="worldTransformation">world transformation of the participant</param>
        public CollisionParticipant(
            RigidBody rigidBody,
            CollisionShape shape, Matrix worldTransformation)
        {
            this.rigidBody = rigidBody;            
            this.shape = shape;
            this.worldTransformation = worldTransformation;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the participant's shape.
        /// </summary>
        public CollisionShape Shape
        {
            get { return shape; }
        }

        /// <summary>
        /// Gets the world Transformation matrix
        /// </summary>
        public Matrix WorldTransformation
        {
            get { return worldTransformation; }
        }

        /// <summary>
        /// Gets the rigid body of the participant.
        /// Can be null! Check for null before using the result.
        /// </summary>
        public RigidBody RigidBody
        {
            get { return rigidBody; }
        }
        
        #endregion
    }
}
