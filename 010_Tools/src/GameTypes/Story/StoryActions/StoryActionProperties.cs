namespace Tools.GameTypes.Story.StoryActions
{
    /// <summary>
    /// Something the story plays, such as a dialog or a cut scene.
    /// </summary>
    public abstract class StoryActionProperties
    {
        /// <summary>
        /// Gets or sets the unique id of the action.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the action that follows; empty for none.
        /// </summary>
        public string NextStoryActionId { get; set; }

        /// <summary>
        /// Returns a copy whose values can change without touching this action; the lists of the
        /// action are shared.
        /// </summary>
        public StoryActionProperties Clone()
        {
            return (StoryActionProperties)MemberwiseClone();
        }
    }
}
