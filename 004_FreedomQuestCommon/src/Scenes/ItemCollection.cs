using FreedomQuest.Common.Items;

namespace FreedomQuest.Common.Scenes
{
    public class ItemCollection : SceneEntityCollection<Item>
    {
        #region Construction and Initiliazation

        internal ItemCollection(Scene owner)
            : base(owner)
        {
        }
        #endregion

        #region Custom Indexers

        /// <summary>
        /// Indexer based on the item id.
        /// </summary>
        /// <param name="itemId">The item id.</param>
        /// <returns>The item which has the parameter as its id.</returns>
        public Item this[string itemId]
        {
            get
            {
                foreach (Item item in this)
                {
                    if (item.ItemProperties.Id == itemId)
                        return item;
                }
                return null;
            }
        }

        #endregion
        
    }
}
