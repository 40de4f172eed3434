/*
 * Records what happens when an item is used together with another item id. Both ids are fixed at
 * construction, and the story-action list starts empty and is handed out directly, so callers fill
 * it in place.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Common.Entities;

namespace FreedomQuest.Common.Story
{
    public class ItemUsageEvent
    {
        private string itemId;
        private string anotherItemId;        
        private List<StoryActionProperties> storyActions = new List<StoryActionProperties>();

        public ItemUsageEvent(string itemId, string anotherItemId)
        {
            this.itemId = itemId;
            this.anotherItemId = anotherItemId;
        }
        
        public string ItemId { get { return this.itemId; } }
        public string AnotherItemId { get { return this.anotherItemId; } }
        public List<StoryActionProperties> StoryActions { get { return this.storyActions; } }
    }
}
