namespace FreedomQuest.Common.Story
{
    using System;
    using System.Collections.Generic;
    using FreedomQuest.Common.Configuration;
    using Tools.GameTypes.Story.StoryActions;

    /// <summary>
    /// Specifies the event that need to be raised when an item is used on itself or another item.
    /// </summary>
    /// <remarks>
    /// This class is used by the story files only.
    /// </remarks>
    public class ItemUsageEventCollection
    {
        /// <summary>
        /// Specifies all the usage events for all the scene actors.
        /// </summary>
        /// <remarks>
        /// In same case we may have duplicate <see cref="StoryActionProperties"/> in our usage events.
        /// But  because we need to have a clean data structure when we are dealing with the game logic,
        /// we have designed all our usage event classes to hold a collection of story actions. This
        /// way we have reserved the right to have duplicate story actions and a future technical necessity.
        /// </remarks>
        private Dictionary<string, OneItemUsageEvents> events = new Dictionary<string, OneItemUsageEvents>();

        /// <summary>
        /// Adds a new actor's usage.
        /// </summary>
        /// <param name="itemId">
        /// The id of the item that has one or more usage event(s).
        /// </param>
        /// <param name="anotherItemId">
        /// The id of the item that is used on <paramref name="itemId"/>.
        /// This can be either <c>null</c> or <see cref="String.Empty"/> if the event must be raised
        /// when <paramref name="itemId"/> is used on itself.
        /// </param>
        /// <param name="storyAction">
        /// The story action to be executed by the given usage event.
        /// </param>
        public void AddUsageStoryAction(string itemId, string anotherItemId, StoryActionProperties storyAction)
        {
            // The item id is the dictionary key, so a null or empty id is rejected here instead of
            // failing later inside the dictionary.
            if (string.IsNullOrEmpty(itemId))
            {
                throw new ArgumentException("itemId");
            }

            // Null actions are refused up front, because every stored event is later expected to
            // hold usable story actions.
            if (storyAction == null)
            {
                throw new ArgumentNullException("storyAction");
            }

            // The per-item bucket is created lazily, so items with no usage events never get an
            // entry.
            OneItemUsageEvents itemEvents = null;

            // find the the actor and if one has not been found, then create a new one.
            if (this.events.TryGetValue(itemId, out itemEvents) == false)
            {
                // Each item owns one bucket, keyed by its id, and that bucket holds both the
                // self-use event and the events for use on other items.
                itemEvents = new OneItemUsageEvents(itemId);
                this.events[itemId] = itemEvents;
            }

            // adds the usage event to the collection.
            itemEvents.AddUsageStoryAction(anotherItemId, storyAction);
        }

        /// <summary>
        /// Gets the usage event by the given item id.
        /// </summary>
        /// <param name="itemId">
        /// The id of the item that is used.
        /// </param>
        /// <param name="anotherItemId">
        /// The id of the item that is used on <paramref name="itemId"/>. This can be
        /// either <c>null</c> or <see cref="String.Empty"/> if the item is being used 
        /// on its own.
        /// </param>
        /// <returns>
        /// The event that must be raised when the given item and another item are used by the player character.
        /// </returns>
        /// <remarks>
        /// If no event is specified for the two given items, then this method 
        /// will return <c>null</c> and no actions should be performed.
        /// </remarks>
        public ItemUsageEvent GetUsageEvent(string itemId, string anotherItemId)
        {
            // An item with no registered bucket gives null and not an exception, so callers must
            // treat null as "nothing happens".
            OneItemUsageEvents itemEvents = null;

            // The itemId is passed straight to TryGetValue, so a null itemId throws
            // ArgumentNullException here instead of returning null.
            if (this.events.TryGetValue(itemId, out itemEvents))
            {
                return itemEvents.GetUsage(anotherItemId);
            }

            return null;
        }

        /// <summary>
        /// Clears all the usage events.
        /// </summary>
        public void Clear()
        {
            // This drops every bucket at once, and later lookups return null until events are
            // added again.
            this.events.Clear();
        }

        /// <summary>
        /// Holds all the usage events that are attached to a specific scene item.
        /// </summary>
        private class OneItemUsageEvents
        {
            /// <summary>
            /// The id of the item that this object holds its usage events. This object is for various usage events of this item.
            /// </summary>
            private string itemId;

            /// <summary>
            /// The event to be raised when the item is used on itself.
            /// </summary>
            private ItemUsageEvent OnSelfUsageEvent;

            /// <summary>
            /// Specifies the events to be raised when the item is used on an other item.
            /// </summary>
            /// <remarks>
            /// The first key is the id of an item that has this item being used on it.
            /// </remarks>
            private Dictionary<string, ItemUsageEvent> OnOtherItemsUsageEvents = new Dictionary<string, ItemUsageEvent>();

            /// <summary>
            /// Initializes a new instance of the <see cref="OneItemUsageEvents"/> class
            /// </summary>
            /// <param name="itemId">
            /// The id of the scene item that this will hold its usage events.
            /// </param>
            public OneItemUsageEvents(string itemId)
            {
                // The id is kept so that every ItemUsageEvent made by this bucket carries the
                // owning item id.
                this.itemId = itemId;
            }

            /// <summary>
            /// Adds a story action to the existing usage collection.
            /// </summary>
            /// <param name="anotherItemId">
            /// The id of the scene item that must be used on this item.
            /// This can be <c>null</c> or <see cref="String.Empty"/> if the usage event
            /// is for the item being used on itself.
            /// </param>
            internal void AddUsageStoryAction(string anotherItemId, StoryActionProperties storyAction)
            {
                // used this item is used on itself. Create the event if it does not exist and 
                //add the story action to its collection of story actions.
                if (string.IsNullOrEmpty(anotherItemId))
                {
                    // Null and empty anotherItemId both map to the single self-use event, so they
                    // are treated as the same key.
                    if (this.OnSelfUsageEvent == null)
                    {
                        // The self event is created once, with a null second id, and later actions
                        // with no target are appended to it.
                        this.OnSelfUsageEvent = new ItemUsageEvent(itemId, null);
                    }

                    // Adding the same action twice is allowed. The event keeps both copies, in the
                    // order they were added.
                    this.OnSelfUsageEvent.StoryActions.Add(storyAction);
                    return;
                }
                
                // if the events for this item do not exist, then add then to the dictionary.
                if (this.OnOtherItemsUsageEvents.ContainsKey(anotherItemId) == false)
                {
                    // One event per target item. Later actions for the same target are appended to
                    // this same event instead of replacing it.
                    this.OnOtherItemsUsageEvents[anotherItemId] = new ItemUsageEvent(itemId, anotherItemId);
                }

                // adds the story action to the usage event story actions collection.
                this.OnOtherItemsUsageEvents[anotherItemId].StoryActions.Add(storyAction);
            }

            /// <summary>
            /// Gets the usage event by the given item id.
            /// </summary>
            /// <param name="anotherItemId">
            /// The id of the item that is used on this item. This can be
            /// either <c>null</c> or <see cref="String.Empty"/> if the item is being used 
            /// on its own.
            /// </param>
            /// <returns>
            /// The event that must be raised when the given item and another item are used by the player character.
            /// </returns>
            /// <remarks>
            /// If no event is specified for the two given items, then this method 
            /// will return <c>null</c> and no actions should be performed.
            /// </remarks>
            public ItemUsageEvent GetUsage(string anotherItemId)
            {
                // if this item is used on itself
                if (string.IsNullOrEmpty(anotherItemId))
                {
                    // This can be null when no self-use action was ever registered for this item.
                    return this.OnSelfUsageEvent;
                }

                ItemUsageEvent ret = null;
                // TryGetValue leaves ret null when no event is registered for this target, so null
                // is returned.
                this.OnOtherItemsUsageEvents.TryGetValue(anotherItemId, out ret);
                return ret;
            }
        }
    }
}
