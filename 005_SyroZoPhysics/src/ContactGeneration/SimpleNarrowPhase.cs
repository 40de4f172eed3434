using System;
using System.Collections.Generic;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Physics.CollisionAlgorithms;
using SyroZo.Physics.PhysicalCharacters;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// INarrowPhase implementation that checks for collisions between all rigid bodies in the domain.
    /// </summary>
    public class SimpleNarrowPhase : INarrowPhase, ICollisionDispatcher
    {
        #region Constants
        
        /// <summary>
        /// Must match the number of CollisionShapeId members, since the algorithm table and the
        /// default loops are sized by it; adding a shape kind without raising this makes its id
        /// index out of range.
        /// </summary>
        private const Int32 numberOfCollisionShapes = 6;
        
        #endregion
        
        #region Private Variables
        
        /// <summary>
        /// Indexed [first shape id, second shape id]; a null entry means pairs of those kinds
        /// produce no contacts.
        /// </summary>
        private ICollisionAlgorithm[,] collisionAlgorithms;
        private List<Contact> contacts = new List<Contact>();
        
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Constructor
        /// </summary>
        public SimpleNarrowPhase()
        {
            this.collisionAlgorithms = new ICollisionAlgorithm[numberOfCollisionShapes, numberOfCollisionShapes];
            this.AddDefaultAlgorithms();
        }

        #endregion

        #region Methods
        
        /// <summary>
        /// Create the contacts for the given potential contacts.
        /// </summary>
        /// <param name="potentialContacts">The potential contacts.</param>
        public void Update(IList<PotentialContact> potentialContacts)
        {
            // Contacts from the previous frame are dropped here, so AddContact must run after
            // Update in the same frame to deliver them.
            this.contacts.Clear();
            
            CollisionInfo collisionInfo = new CollisionInfo(this, this.contacts);
            
            for (Int32 i = 0; i < potentialContacts.Count; i++)
            {
                PotentialContact potentialContact = potentialContacts[i];
                // Lookup is order-sensitive: body[0] selects the row and body[1] the column, so a
                // pairing set without setReverse only matches in that order.
                ICollisionAlgorithm collisionAlgorithm = this.GetCollisionAlgorithm(potentialContact.body[0].CollisionShape, potentialContact.body[1].CollisionShape);
            
                if (collisionAlgorithm != null)
                {
                    // Algorithms add contacts through collisionInfo, which wraps this.contacts,
                    // rather than returning them.
                    collisionAlgorithm.Collide(CollisionParticipant.GetNewInstance(potentialContact.body[0]), CollisionParticipant.GetNewInstance(potentialContact.body[1]), collisionInfo);
                }
            }
        }

        /// <summary>
        /// Adds the created contacts to a collection of contacts.
        /// </summary>
        /// <param name="contactRegistry">The collection of contacts.</param>
        public void AddContact(IContactRegistry contactRegistry)
        {
            for (Int32 i = 0; i < this.contacts.Count; i++)
            {
                contactRegistry.AddContact(this.contacts[i]);
            }
        }
        
        /// <summary>
        /// Changes the collision algorithm for the given collision pairing.
        /// </summary>
        /// <param name="shape1">Type of the first shape.</param>
        /// <param name="shape2">Type of the second shape.</param>
        /// <param name="algorithm">The collision algorithm that checks for collisions between the given shape types.</param>
        /// <param name="setReverse"> Sets the collision algorithm as well for the collision pairing with the shape types reversed.</param>
        public void SetCollisionAlgorithm(CollisionShapeId shape1, CollisionShapeId shape2, ICollisionAlgorithm algorithm, Boolean setReverse)
        {
            // Throws IndexOutOfRangeException if an id is not below numberOfCollisionShapes.
            this.collisionAlgorithms[(Int32)shape1, (Int32)shape2] = algorithm;

            // Sphere-Sphere is symmetric, so it is registered once with setReverse false.
            if (setReverse)
            {
                this.collisionAlgorithms[(Int32)shape2, (Int32)shape1] = algorithm;
            }
        }

        /// <summary>
        /// Gets the collision algorithm the given collision pairing.
        /// </summary>
        /// <param name="collisionShape1">The first shape.</param>
        /// <param name="collisionShape2">The second shape.</param>
        /// <returns>The collision algorithm the given collision pairing.</returns>
        public ICollisionAlgorithm GetCollisionAlgorithm(CollisionShape collisionShape1, CollisionShape collisionShape2)
        {
            return this.collisionAlgorithms[(Int32)collisionShape1.Id, (Int32)collisionShape2.Id];
        }
        
        /// <summary>
        /// Sets all default combinations of collision shapes and corresponding algorithms.
        /// </summary>
        private void AddDefaultAlgorithms()
        {
            this.SetCollisionAlgorithm(CollisionShapeId.Sphere, CollisionShapeId.Sphere, new SphereSphereCollision(), false);
            this.SetCollisionAlgorithm(CollisionShapeId.Sphere, CollisionShapeId.Plane, new SpherePlaneCollisionAlgorithm(), true);
            this.SetCollisionAlgorithm(CollisionShapeId.Sphere, CollisionShapeId.IndexedTriMesh, new SphereIndexedTriMeshCollisionAlgorithm(), true);
            
            // Compound is filled against every kind, including itself, so the compound algorithm
            // handles every pairing that involves a compound shape.
            for (Int32 i = 0; i < numberOfCollisionShapes; i++)
            {
                this.SetCollisionAlgorithm(CollisionShapeId.CompoundShape, (CollisionShapeId)i, new CompoundCollisionAlgorithm(), true);
            }

            // Runs after the compound loop, so the Character-CompoundShape and
            // CompoundShape-Character cells end up with the character algorithm.
            for (Int32 i = 0; i < numberOfCollisionShapes; i++)
            {
                this.SetCollisionAlgorithm(CollisionShapeId.Character, (CollisionShapeId)i, new CharacterCollisionAlgorithm(), true);
            }
        }

        #endregion
    }
}
