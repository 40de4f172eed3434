/*
 * Keeps a node's children and their Parent links in step. Add detaches the item from its previous
 * parent, stores it and points its Parent at the owner; Remove and Clear set Parent to null.
 * Position-based insertion, removal and assignment throw NotSupportedException. Changes lock the
 * inner list, which is also exposed as SynchRoot, but Contains, indexing and enumeration take no
 * lock.
 */
namespace SyroZo.SceneManagement
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    public class SceneNodeCollection : IList<SceneNode>
    {
        SceneNode owner;
        List<SceneNode> nodes = new List<SceneNode>();


        public SceneNodeCollection(SceneNode owner)
        {
            this.owner = owner;
        }

        #region ICollection<SceneNode> Members

        public void Add(SceneNode item)
        {
            // Adding a node that is already here does nothing, so each node appears at most once
            // and stays attached to this owner.
            if (this.nodes.Contains(item)) {
                return;
            }


            lock (this.nodes) {
                // Detaching first keeps the node from being listed under two parents, and Parent
                // is assigned afterwards so the link to this owner is the last one written.
                item.RemoveFromParent();

                this.nodes.Add(item);
                item.Parent = this.owner;
            }
        }

        public void Clear()
        {
            lock (this.nodes) {
                foreach (SceneNode node in this.nodes) {
                    // Each child's Parent is cleared before the list is emptied, so no removed
                    // child still points at this owner.
                    node.Parent = null;
                }

                this.nodes.Clear(); 
            }
        }

        public bool Contains(SceneNode item)
        {
            return this.nodes.Contains(item);
        }

        public void CopyTo(SceneNode[] array, int arrayIndex)
        {
            this.nodes.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return this.nodes.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(SceneNode item)
        {
            // A node not in this collection returns false, and its Parent is left untouched.
            if (! this.nodes.Contains(item)) {
                return false;
            }


            bool result ;

            lock (this.nodes) {
                item.Parent = null;
                result = this.nodes.Remove(item);
            }

            return result;
        }

        /// <summary>
        /// The inner list itself, the same object that Add, Remove and Clear lock on, so callers
        /// can lock it to enumerate without concurrent changes.
        /// </summary>
        public object SynchRoot
        {
            get { return this.nodes; }
        }

        #endregion

        #region IEnumerable<SceneNode> Members

        public IEnumerator<SceneNode> GetEnumerator()
        {
            // Enumerates the live list, so changing the collection during enumeration makes the
            // List enumerator throw.
            return this.nodes.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.nodes.GetEnumerator();
        }

        #endregion

        #region IList<SceneNode> Members

        public int IndexOf(SceneNode item)
        {
            return this.nodes.IndexOf(item);
        }

        public void Insert(int index, SceneNode item)
        {
            throw new NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public SceneNode this[int index]
        {
            get
            {
                return this.nodes[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
