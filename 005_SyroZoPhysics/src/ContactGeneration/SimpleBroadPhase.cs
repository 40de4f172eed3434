/*
 * Keeps every registered rigid body together with a node that caches that body's world-space
 * bounding box, in two lists kept at matching indices. Update recomputes only the boxes whose
 * shapes report them stale. GetPotentialContacts then pairs bodies by testing the collision filter
 * and the cached boxes over all pairs. Ray casting refreshes the boxes and drops bodies whose box
 * misses the ray's box. It carries the ray into each remaining body's local space, asks
 * ray-occluding shapes for a hit and reports the nearest one in world space. The list interface
 * allows appending, removing and reading, but not insertion or replacement at an index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// The simple broad-phase collision detection implementation. It does separates the collidable pairs
    /// using collision shape's bounding volumes.
    /// </summary>
    class SimpleBroadPhase : IBroadPhase, IList<RigidBody>
    {
        /// <summary>
        /// Kept parallel to nodes: Add, Remove and Clear change both lists together, so index i
        /// names the same body in each. GetPotentialContacts relies on this, since it counts
        /// rigidBodies but indexes nodes.
        /// </summary>
        private List<RigidBody> rigidBodies = new List<RigidBody>();
        private List<SimpleNode> nodes = new List<SimpleNode>();

        public SimpleBroadPhase()
        {
        }

        /// <see cref="IBroadPhase.Update"/>
        public void Update()
        {
            // A body with no collision shape is never recomputed and keeps its previous cached
            // box. That box is default(BoundingBox), with Min and Max at the origin, if it was
            // never set.
            foreach (SimpleNode node in this.nodes)
            {
                if (node.RigidBody.CollisionShape != null &&
                    node.RigidBody.CollisionShape.BoundingVolumeNeedsUpdate)
                {
                    node.Update();
                }
            }
        }

        /// <see cref="IBroadPhase.GetPotentialContacts"/>
        public IList<PotentialContact> GetPotentialContacts()
        {
            // Uses the cached boxes as they stand, so Update must have run since the bodies last
            // moved.
            List<PotentialContact> results = new List<PotentialContact>();
            for (int i = 0; i < this.rigidBodies.Count; i++)
            {
                // Starting j after i visits each unordered pair once: three bodies give (0,1),
                // (0,2) and (1,2).
                for (int j = i + 1; j < this.rigidBodies.Count; j++)
                {
                    // The collision filter is checked before the box test, so filtered pairs never
                    // reach Intersects.
                    if (RigidBody.CanCollide(this.nodes[i].RigidBody, this.nodes[j].RigidBody))
                    {
                        if (this.nodes[i].BoundingVolume.Intersects(this.nodes[j].BoundingVolume))
                        {
                            // Only the two bodies are recorded; the third argument is passed as
                            // null.
                            results.Add(new PotentialContact(this.nodes[i].RigidBody, this.nodes[j].RigidBody, null));
                        }
                    }
                }
            }
            return results;
        }

        /// <see cref="IBroadPhase.GetRayCastResult"/>
        public RayCasting.RayCastResult GetRayCastResult(SyroZo.Utilities.Core.LimitedRay ray, ICollection<RigidBody> exceptions)
        {
            // Refreshes stale boxes first, so the box rejection below works with current
            // positions.
            this.Update();

            Vector3 resultPosition = new Vector3();
            Vector3 resultNormal = new Vector3();
            // Starts at float.MaxValue so that the first accepted hit always replaces it.
            float resultDSquared = float.MaxValue;
            // The ray's own bounding box is used as a cheap rejection before any per-shape test.
            BoundingBox rayBox = ray.BoundingBox;
            Vector3? localIntPos = null;
            Vector3? localIntNormal = null;
            RigidBody resultRigidBody = null;
            bool resultSuccessfull = false;

            foreach (SimpleNode node in this.nodes)
            {
                // A null exceptions collection is allowed and excludes nothing.
                if (exceptions != null && exceptions.Contains(node.RigidBody))
                    continue;

                if (!node.BoundingVolume.Intersects(rayBox))
                    continue;

                // A fresh ray is built from the caller's start and end for each body. Transforming
                // it by this body's inverse world matrix therefore leaves the caller's ray as it
                // was for the next body.
                SyroZo.Utilities.Core.LimitedRay localRay = SyroZo.Utilities.Core.LimitedRay.GetNewInstance(
                    ray.Start, ray.End);
                localRay.Transform(Matrix.Invert(node.RigidBody.WorldTransformation));
                // Shapes that do not implement IRayOccluder are skipped even when their box meets
                // the ray.
                if (node.RigidBody.CollisionShape is RayCasting.IRayOccluder &&
                    (node.RigidBody.CollisionShape as RayCasting.IRayOccluder).Intersects(
                        localRay,
                        out localIntPos,
                        out localIntNormal))
                {
                    // Distance runs from the local ray start to the local hit. When a hit is
                    // nearer than the best so far, its point and normal are carried back to world
                    // space with the body's world matrix.
                    float newSquaredDistance = Vector3.DistanceSquared(localRay.Start, (Vector3)localIntPos);
                    if (newSquaredDistance < resultDSquared)
                    {
                        resultDSquared = newSquaredDistance;
                        resultPosition = Vector3.Transform((Vector3)localIntPos,
                            node.RigidBody.WorldTransformation);
                        resultNormal = Vector3.TransformNormal((Vector3)localIntNormal,
                            node.RigidBody.WorldTransformation);
                        resultRigidBody = node.RigidBody;
                        resultSuccessfull = true;
                    }
                }
            }
            // Returns null when nothing was hit, which includes an empty list or every body being
            // excepted.
            if (resultSuccessfull)
                return RayCasting.RayCastResult.GetNewInstance(resultRigidBody, resultPosition, resultNormal);

            return null;
        }

        # region SimpleNode class
        /// <summary>
        /// Holds one body and its last computed world-space box, which changes only when Update is
        /// called.
        /// </summary>
        class SimpleNode
        {
            private RigidBody rigidBody;
            private BoundingBox boundingVolume;

            public SimpleNode(RigidBody rigidBody)
            {
                this.rigidBody = rigidBody;
            }

            public void Update()
            {
                this.boundingVolume =
                    this.rigidBody.CollisionShape.GetBoundingVolume(this.rigidBody.WorldTransformation);
            }

            public RigidBody RigidBody
            {
                get { return this.rigidBody; }
            }

            public BoundingBox BoundingVolume
            {
                get { return this.boundingVolume; }
            }
        }
        # endregion

        #region IList<RigidBody> Members

        /// <summary>
        /// Appends to both lists together. Duplicates are not checked, so the same body can be
        /// added twice and then owns two nodes.
        /// </summary>
        public void Add(RigidBody item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            this.rigidBodies.Add(item);
            this.nodes.Add(new SimpleNode(item));
        }

        public void Clear()
        {
            this.rigidBodies.Clear();
            this.nodes.Clear();
        }

        /// <summary>
        /// Unlike IndexOf, a null argument is rejected here with ArgumentNullException.
        /// </summary>
        public bool Contains(RigidBody item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            return this.rigidBodies.Contains(item);
        }

        public void CopyTo(RigidBody[] array, int arrayIndex)
        {
            this.rigidBodies.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.rigidBodies.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// List.Remove drops only the first occurrence of the body. The loop then drops the first
        /// node for that body, which keeps the two lists aligned. When the body is absent, false is
        /// returned and nodes is left untouched.
        /// </summary>
        public bool Remove(RigidBody item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (this.rigidBodies.Remove(item))
            {
                for (int i = 0; i < this.nodes.Count; i++)
                {
                    if (this.nodes[i].RigidBody == item)
                    {
                        // Found. Now remove it.
                        this.nodes.Remove(this.nodes[i]);
                        break;
                    }
                }
                return true;
            }

            return false;
        }

        # endregion

        #region IEnumerable<RigidBody> Members

        public IEnumerator<RigidBody> GetEnumerator()
        {
            return this.rigidBodies.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.rigidBodies.GetEnumerator();
        }

        #endregion

        #region IList<RigidBody> Members


        public int IndexOf(RigidBody item)
        {
            return this.rigidBodies.IndexOf(item);
        }

        public void Insert(int index, RigidBody item)
        {
            // I don't see any reason to support arbitrary insertion.
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            // This could be supported, but as long as Insert doesn't work, this doesn't make any sense.
            throw new NotSupportedException();
        }

        public RigidBody this[int index]
        {
            get
            {
                return this.rigidBodies[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }
        #endregion
    }
}
