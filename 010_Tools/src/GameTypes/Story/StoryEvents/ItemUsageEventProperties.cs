namespace Tools.GameTypes.Story.StoryEvents
{
    /// <summary>
    /// The player uses an item, alone or on another object.
    /// </summary>
    public class ItemUsageEventProperties : StoryEventProperties
    {
        /// <summary>
        /// Gets or sets the id of the item used.
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// Gets or sets the id of the object it is used on; empty for using it alone.
        /// </summary>
        public string UsageAnotherItemId { get; set; }
    }
}
