/*
 * Holds the child nodes of one SaveDataNode, kept as the owner, and finds a child by its name.
 */
using SyroZo.Utilities;

namespace FreedomQuest.Common.SaveLoad
{
    public class SaveDataNodeCollection:ItemCollection<SaveDataNode>
    {
        private SaveDataNode owner;

        internal SaveDataNodeCollection(SaveDataNode owner)
        {
            this.owner = owner;
            this.ItemAdded += OnItemAdded;
            this.ItemRemoved += OnItemRemoved;
        }

        /// <summary>
        /// Scans in collection order and returns the first node whose Name equals the given name,
        /// so when two children share a name the later one cannot be reached here; returns null
        /// when nothing matches, including on an empty collection.
        /// </summary>
        public SaveDataNode this[string name]
        {
            get
            {
                foreach (SaveDataNode node in this)
                {
                    if (node.Name == name)
                        return node;
                }

                return null;
            }
        }

        private void OnItemRemoved(object sender, ItemEventArgs<SaveDataNode> e)
        {
        }

        private void OnItemAdded(object sender, ItemEventArgs<SaveDataNode> e)
        {
        }
    }
}
