namespace FreedomQuest.Common.Story
{
    using System.Collections.Generic;
    using Tools.GameTypes.Story.StoryActions;

    /// <summary>
    /// Contains the events that will be triggered if the character is near an object.
    /// </summary>
    public class ProximityEvent
    {
        /// <summary>
        /// Contains the object's id.
        /// </summary>
        private string objectId;

        /// <summary>
        /// Contains the story actions that need to be performed if the character is near an object.
        /// </summary>
        private List<StoryActionProperties> storyActions =
            new List<StoryActionProperties>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ProximityEvent"/> class.
        /// </summary>
        /// <param name="objectId">The object id.</param>
        public ProximityEvent(string objectId)
        {
            // The id is fixed at construction. The actions are added later through StoryActions.
            this.objectId = objectId;
        }

        /// <summary>
        /// Gets the object id.
        /// </summary>
        public string ObjectId
        {
            get { return this.objectId; }
        }

        /// <summary>
        /// Gets the story actions.
        /// </summary>
        public List<StoryActionProperties> StoryActions
        {
            // Returns the live list, so callers add or remove actions on this event directly.
            get { return this.storyActions; }
        }
    }
}
