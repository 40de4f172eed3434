namespace Tools.GameTypes.Story.StoryActions
{
    /// <summary>
    /// Sets how often another dialog can still be played, once a dialog has played.
    /// </summary>
    public class DialogToggle
    {
        /// <summary>
        /// Gets or sets the id of the dialog to change.
        /// </summary>
        public string DialogId { get; set; }

        /// <summary>
        /// Gets or sets its new number of usages; -1 is unlimited, 0 turns it off.
        /// </summary>
        public int NewNumberOfUsages { get; set; }
    }
}
