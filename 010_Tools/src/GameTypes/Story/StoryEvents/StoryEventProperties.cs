using System.Collections.Generic;

namespace Tools.GameTypes.Story.StoryEvents
{
    /// <summary>
    /// A game situation that starts story actions.
    /// </summary>
    public abstract class StoryEventProperties
    {
        private List<string> mappedActionIds = new List<string>();

        /// <summary>
        /// Gets the ids of the story actions the event can start.
        /// </summary>
        public List<string> MappedActionIds
        {
            get { return this.mappedActionIds; }
            set { this.mappedActionIds = value; }
        }
    }
}
