using System.Collections.Generic;
using Tools.GameTypes.GameObjects.Items;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// What the player can do with an item.
    /// </summary>
    public class ItemInteractionProperties
    {
        private List<ItemUsageProperties> itemUsages = new List<ItemUsageProperties>();
        private List<string> characterIdsCanInteractWithThisItem = new List<string>();
        private List<string> characterIdsToBeGivenTo = new List<string>();

        /// <summary>
        /// Gets or sets whether the item can be taken in hand.
        /// </summary>
        public bool CanBePickedUp { get; set; }

        /// <summary>
        /// Gets or sets whether the item can be put in the inventory.
        /// </summary>
        public bool CanBeInInventory { get; set; }

        /// <summary>
        /// Gets or sets whether the item can be thrown.
        /// </summary>
        public bool CanBeThrown { get; set; }

        /// <summary>
        /// Gets the usages of the item.
        /// </summary>
        public List<ItemUsageProperties> ItemUsages
        {
            get { return this.itemUsages; }
            set { this.itemUsages = value; }
        }

        /// <summary>
        /// Gets the ids of the characters that can interact with the item; none means everyone.
        /// </summary>
        public List<string> CharacterIdsCanInteractWithThisItem
        {
            get { return this.characterIdsCanInteractWithThisItem; }
            set { this.characterIdsCanInteractWithThisItem = value; }
        }

        /// <summary>
        /// Gets the ids of the characters the item can be given to.
        /// </summary>
        public List<string> CharacterIdsToBeGivenTo
        {
            get { return this.characterIdsToBeGivenTo; }
            set { this.characterIdsToBeGivenTo = value; }
        }
    }
}
