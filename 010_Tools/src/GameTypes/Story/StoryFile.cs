using System.Collections.Generic;
using System.Xml.Serialization;
using Tools.GameTypes.Story.StoryActions;
using Tools.GameTypes.Story.StoryEvents;

namespace Tools.GameTypes.Story
{
    /// <summary>
    /// The story of the game: every dialog and cut scene, and the events that start them.
    /// </summary>
    public class StoryFile
    {
        private List<StoryActionProperties> actions = new List<StoryActionProperties>();
        private List<StoryEventProperties> events = new List<StoryEventProperties>();

        /// <summary>
        /// Gets the story actions, each with a unique id.
        /// </summary>
        [XmlArrayItem(typeof(DialogProperties)), XmlArrayItem(typeof(CutSceneProperties))]
        public List<StoryActionProperties> Actions
        {
            get { return this.actions; }
            set { this.actions = value; }
        }

        /// <summary>
        /// Gets the events that map game situations to story actions.
        /// </summary>
        [XmlArrayItem(typeof(CharacterTalkEventProperties)), XmlArrayItem(typeof(ObjectProximityEventProperties)),
         XmlArrayItem(typeof(ItemUsageEventProperties)), XmlArrayItem(typeof(ObjectFunctionEventProperties))]
        public List<StoryEventProperties> Events
        {
            get { return this.events; }
            set { this.events = value; }
        }
    }
}
