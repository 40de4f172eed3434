namespace Tools.GameTypes.Story.StoryEvents
{
    /// <summary>
    /// The player comes near an object.
    /// </summary>
    public class ObjectProximityEventProperties : StoryEventProperties
    {
        /// <summary>
        /// Gets or sets the id of the object.
        /// </summary>
        public string ObjectId { get; set; }
    }
}
