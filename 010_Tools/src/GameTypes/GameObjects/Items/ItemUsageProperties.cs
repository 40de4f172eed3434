using System.Collections.Generic;

namespace Tools.GameTypes.GameObjects.Items
{
    /// <summary>
    /// A way to use an item, alone or on another object, and what the usage leaves behind.
    /// </summary>
    public class ItemUsageProperties
    {
        private List<string> createdItems = new List<string>();

        /// <summary>
        /// Gets or sets the id of the object the item is used on; empty for using the item alone.
        /// </summary>
        public string AnotherItemId { get; set; }

        /// <summary>
        /// Gets or sets the text id that names the usage in the guide.
        /// </summary>
        public string CustomUsageNameId { get; set; }

        /// <summary>
        /// Gets the ids of the items created by the usage.
        /// </summary>
        public List<string> CreatedItems
        {
            get { return this.createdItems; }
            set { this.createdItems = value; }
        }

        /// <summary>
        /// Gets or sets whether the used item disappears.
        /// </summary>
        public bool RemoveFirstParticipantAfterUsage { get; set; }

        /// <summary>
        /// Gets or sets whether the object used on disappears.
        /// </summary>
        public bool RemoveSecondParticipantAfterUsage { get; set; }
    }
}
