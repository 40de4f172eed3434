using System;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using Tools.GameTypes.Story.StoryActions;
using Tools.GameTypes.Story.StoryEvents;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// "Talk" event represents all the valid story actions that occur by
    /// a player character or main character and another character in the scene
    /// </summary>
    public class TalkEvent
    {
        private string characterId;
        private List<StoryActionProperties> storyActions = new List<StoryActionProperties>();

        /// <summary>
        /// Creates a <see cref="TalkEvent"/> object
        /// </summary>
        /// <param name="characterId">The id of the relevant character</param>
        public TalkEvent(string characterId)
        {
            this.characterId = characterId;
        }

        /// <summary>
        /// Id of the character which this Talk event is about (player character or main character AND this character)
        /// </summary>
        public string CharacterId
        {
            get
            {
                return characterId;
            }
        }

        /// <summary>
        /// A list of valid story actions for this <see cref="TalkEvent"/>
        /// </summary>
        public List<StoryActionProperties> StoryActions
        {
            get
            {
                return storyActions;
            }
        }


    }

    /// <summary>
    /// Holds all currently valid story events
    /// </summary>
    public class StoryEventCollection
    {
        #region Variables
        private GameStateManager gameStateManager;

        private string playerCharacterId;
        private List<string> allOtherCharactersInScene = new List<string>();
        private bool allEventsExtracted;

        // Valid story events
        private Dictionary<string, TalkEvent> talkEvents = new Dictionary<string, TalkEvent>();
        private Dictionary<string, ProximityEvent> proximityEvents = new Dictionary<string, ProximityEvent>();
        private ItemUsageEventCollection usageEvents = new ItemUsageEventCollection();
        private Dictionary<string, ObjectFunctionEvent> functionEvents = new Dictionary<string, ObjectFunctionEvent>();

        // All the possible events (before filtering them out)
        private Dictionary<string, CharacterTalkEventProperties> allTalkEvents =
            new Dictionary<string, CharacterTalkEventProperties>();
        private Dictionary<string, ObjectProximityEventProperties> allProximityEvents = 
            new Dictionary<string, ObjectProximityEventProperties>();
        private Dictionary<string, List<ItemUsageEventProperties>> allUsageEvents =
            new Dictionary<string, List<ItemUsageEventProperties>>();
        #endregion
        #region Constructor
        /// <summary>
        /// Creates a <see cref="StoryEventCollection"/> object
        /// </summary>
        /// <param name="gameStateManager">The parent <see cref="GameStateManager"/> object</param>
        public StoryEventCollection(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Updates the valid story events
        /// </summary>
        /// <param name="elapsedTime">The time elapsed since the last call</param>
        public void Update(float elapsedTime)
        {
            // Extraction happens only on the first call. The flag is never reset, so later changes
            // to the story file's events are not picked up.
            ExtractEvents();

            // Cache the player character 
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter != null)
            {
                playerCharacterId = gameStateManager.CurrentScene.Characters.PlayerCharacter.CharacterProperties.Id;
            }
            else
            {
                // With no player character, no id matches the empty string, so every character in
                // the scene is treated as "other".
                playerCharacterId = "";
            }

            // Create a list of characters (excluding the player character) present in the current scene
            // (mostly used to update talk events)
            allOtherCharactersInScene.Clear();

            // A character carried in hand counts as present too
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter != null &&
                gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand != null &&
                gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand is Character)
            {
                // A character held in hand is added ahead of the scene's own characters.
                allOtherCharactersInScene.Add((gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Character).CharacterProperties.Id);
            }

            // The player character is excluded by id comparison, not by reference.
            foreach (Character character in gameStateManager.CurrentScene.Characters)
            {
                if (character.CharacterProperties.Id != playerCharacterId)
                {
                    allOtherCharactersInScene.Add(character.CharacterProperties.Id);
                }
            }

            //// Update the different types of events
            UpdateTalkEventsAndActions();
            UpdateProximityEvents();
            UpdateItemUsageEvents();
        }
        #endregion
        #region Properties
        /// <summary>
        /// Gets a dictionary of the currently valid talk story events
        /// </summary>
        public IDictionary<string, TalkEvent> TalkEvents
        {
            get
            {
                return talkEvents;
            }
        }

        /// <summary>
        /// Gets a dictionary of the currently valid proximity story events
        /// </summary>
        public IDictionary<string, ProximityEvent> ProximityEvents
        {
            get
            {
                return proximityEvents;
            }
        }

        /// <summary>
        /// Gets a list of the currently valid item usage story events
        /// </summary>
        public ItemUsageEventCollection UsageEvents
        {
            get
            {
                return usageEvents;
            }
        }

        /// <summary>
        /// Gets a dictionary of the currently valid function story events
        /// </summary>
        public IDictionary<string, ObjectFunctionEvent> FunctionEvents
        {
            get
            {
                return functionEvents;
            }
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Extract the different types of events in story file.
        /// Note that this extraction is done once since extracting all the events will not change between updates
        /// unless a new story file is loaded.
        /// </summary>
        private void ExtractEvents()
        {
            if (allEventsExtracted)
            {
                return;
            }

            // Talk and proximity events are keyed by id, so a later event for the same id replaces
            // an earlier one. Usage events instead accumulate in a list per item id.
            foreach (StoryEventProperties storyEvent in gameStateManager.StoryManager.StoryFile.Events)
            {
                // Talk 
                if (storyEvent is CharacterTalkEventProperties)
                {
                    CharacterTalkEventProperties talkEvent = storyEvent as CharacterTalkEventProperties;
                    allTalkEvents[talkEvent.CharacterId] = talkEvent;
                }

                // Proximity
                else if (storyEvent is ObjectProximityEventProperties)
                {
                    ObjectProximityEventProperties proximityEvent = storyEvent as ObjectProximityEventProperties;
                    allProximityEvents[proximityEvent.ObjectId] = proximityEvent;
                }

                // Usage
                else if (storyEvent is ItemUsageEventProperties)
                {
                    // One item can have several usage events, for example one per other item it is
                    // used with.
                    ItemUsageEventProperties usageEvent = storyEvent as ItemUsageEventProperties;
                    List<ItemUsageEventProperties> all = null;
                    if (!allUsageEvents.TryGetValue(usageEvent.ItemId, out all))
                    {
                        all = new List<ItemUsageEventProperties>();
                        allUsageEvents[usageEvent.ItemId] = all;
                    }
                    all.Add(usageEvent);
                }

                // Function (not handled)
                else if (storyEvent is ObjectFunctionEventProperties || storyEvent is ObjectProximityEventProperties)
                {
                    // Ignore
                }
                else
                {
                    // Any event type not listed here stops extraction with an exception.
                    // allEventsExtracted then stays false, so the next Update tries again.
                    throw new ApplicationException("Unexpected story event type: " + storyEvent.GetType());
                }
            }

            allEventsExtracted = true;
        }

        /// <summary>
        /// Update the current valid talk events
        /// </summary>
        private void UpdateTalkEventsAndActions()
        {
            // The dictionary is rebuilt every update, so a character with no valid action this
            // frame has no entry at all.
            talkEvents.Clear();

            // There is no player character to have a talk event with
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
            {
                return;
            }
            
            CharacterTalkEventProperties talkEvent;

            foreach (string otherCharacterId in allOtherCharactersInScene)
            {
                talkEvent = null;

                // Checks both for the talk event of higher priority (which is the one specific to the player character)
                // AND the lower priority one above specific to the relevant character.
                if (allTalkEvents.TryGetValue(otherCharacterId, out talkEvent))
                {
                    foreach (string actionId in talkEvent.MappedActionIds)
                    {
                        if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is CutSceneProperties)
                        {
                            CutSceneProperties cutScene = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] as CutSceneProperties;

                            // Story action is valid
                            // To be valid either all its conditions should be met OR it should be meant for a specific 
                            // non-player character (as in no conditions)
                            if (IsCutSceneValid(cutScene))
                            {
                                // A TalkEvent is created only when at least one of its actions is
                                // valid. Consumers can therefore rely on every entry having
                                // actions.
                                if (!talkEvents.ContainsKey(otherCharacterId))
                                {
                                    talkEvents[otherCharacterId] = new TalkEvent(otherCharacterId);
                                }

                                talkEvents[otherCharacterId].StoryActions.Add(cutScene);
                            }
                        }
                        else if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is
                                 DialogProperties)
                        {
                            DialogProperties dialog = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] 
                                as DialogProperties;

                            // Story action is valid
                            // To be valid either all its conditions should be met OR it should be meant for a specific 
                            // non-player character (as in no conditions)
                            if (IsDialogIsValid(dialog))
                            {
                                if (!talkEvents.ContainsKey(otherCharacterId))
                                {
                                    talkEvents[otherCharacterId] = new TalkEvent(otherCharacterId);
                                }

                                talkEvents[otherCharacterId].StoryActions.Add(
                                    gameStateManager.GameWorldState.StoryState.StoryActions[actionId]);
                            }
                        }
                        else
                        {
                            // Only cut scenes and dialogs are allowed as mapped actions; any other
                            // type throws.
                            throw new ApplicationException("Unexpected story action type: " +
                                                           gameStateManager.GameWorldState.StoryState.StoryActions[
                                                               actionId].GetType());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update the current valid proximity events
        /// </summary>
        private void UpdateProximityEvents()
        {
            // The same rebuild-each-update rule as for talk events applies here.
            proximityEvents.Clear();

            // There is no player character to have a talk event with
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
            {
                return;
            }

            // Characters are checked first, then items.
            foreach (string characterId in allOtherCharactersInScene)
            {
                CheckProximityEventForObejct(characterId);
            }
            foreach (Item item in gameStateManager.CurrentScene.Items)
            {
                // The item in the player's hand is skipped, so it never triggers a proximity
                // event.
                if (item != gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand)
                {
                    CheckProximityEventForObejct(item.ItemProperties.Id);
                }
            }
        }

        /// <summary>
        /// Checks the proximity story event of the given object and add them to the
        /// valid proximity events
        /// </summary>
        /// <param name="objectId">Id of the object to check</param>
        private void CheckProximityEventForObejct(string objectId)
        {
            ObjectProximityEventProperties proximityEvent = null;

            // Checks both for the proximity event of higher priority (which is the one specific to the player character)
            // AND the lower priority one above specific to the relevant character.
            if (allProximityEvents.TryGetValue(objectId, out proximityEvent))
            {
                foreach (string actionId in proximityEvent.MappedActionIds)
                {
                    // Cut scene action
                    if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is CutSceneProperties)
                    {
                        var cutScene = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] as CutSceneProperties;

                        // Story action is valid
                        // To be valid either all its conditions should be met OR it should be meant for a specific 
                        // non-player character (as in no conditions)
                        if (IsCutSceneValid(cutScene))
                        {
                            if (!proximityEvents.ContainsKey(objectId))
                            {
                                proximityEvents[objectId] = new ProximityEvent(objectId);
                            }

                            proximityEvents[objectId].StoryActions.Add(cutScene);
                        }
                    }
                        // Dialog action
                    else if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is DialogProperties)
                    {
                        var dialog = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] as DialogProperties;

                        // Story action is valid
                        // To be valid either all its conditions should be met OR it should be meant for a specific 
                        // non-player character (as in no conditions)
                        if (IsDialogIsValid(dialog))
                        {
                            if (!proximityEvents.ContainsKey(objectId))
                            {
                                proximityEvents[objectId] = new ProximityEvent(objectId);
                            }

                            proximityEvents[objectId].StoryActions.Add(
                                gameStateManager.GameWorldState.StoryState.StoryActions[actionId]);
                        }
                    }
                        // Story action type is unprecedented (maybe fix the story file)
                    else
                    {
                        throw new ApplicationException("Unexpected story action type: " +
                                                       gameStateManager.GameWorldState.StoryState.StoryActions[
                                                           actionId].GetType());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the valid item-usage actions for enabled scene items and for whatever the
        /// player holds.
        /// </summary>
        private void UpdateItemUsageEvents()
        {
            usageEvents.Clear();

            // There is no player character to have a usage event with
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
            {
                return;
            }

            // Check for all items in the scene
            foreach (Item sceneItem in gameStateManager.CurrentScene.Items)
            {
                // Disabled scene items produce no usage actions.
                if (sceneItem.ThisEnabled)
                CheckUsageEvetForItem(sceneItem.ItemProperties.Id);
            }

            // Check the hand item
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter != null &&
                gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand != null)
            {
                if (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand is Item)
                {
                    CheckUsageEvetForItem((gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Item).ItemProperties.Id);
                }
                else
                {
                    // Anything held that is not an Item is cast to Character, and its character id
                    // is used as the usage key.
                    CheckUsageEvetForItem((gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Character).CharacterProperties.Id);
                }
            }
        }

        /// <summary>
        /// Adds every valid action of every usage event stored for this item. Unknown ids add
        /// nothing.
        /// </summary>
        private void CheckUsageEvetForItem(string itemId)
        {
            List<ItemUsageEventProperties> thisItemsEvents = null;
            if (allUsageEvents.TryGetValue(itemId, out thisItemsEvents))
            {
                foreach (ItemUsageEventProperties usageEvent in thisItemsEvents)
                {
                    foreach (string actionId in usageEvent.MappedActionIds)
                    {
                        // CutScene
                        if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is CutSceneProperties)
                        {
                            var cutScene = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] as CutSceneProperties;

                            // Story action is valid
                            // To be valid either all its conditions should be met OR it should be meant for a specific 
                            // non-player character (as in no conditions)
                            if (IsCutSceneValid(cutScene))
                            {
                                // Actions are filed under both the item id and the id of the other
                                // item it is used with.
                                usageEvents.AddUsageStoryAction(usageEvent.ItemId, usageEvent.UsageAnotherItemId,
                                                                cutScene);
                            }
                        }
                            // Dialog
                        else if (gameStateManager.GameWorldState.StoryState.StoryActions[actionId] is
                                 DialogProperties)
                        {
                            var dialog = gameStateManager.GameWorldState.StoryState.StoryActions[actionId] 
                                as DialogProperties;

                            // Story action is valid
                            // To be valid either all its conditions should be met OR it should be meant for a specific 
                            // non-player character (as in no conditions)
                            if (IsDialogIsValid(dialog))
                            {
                                usageEvents.AddUsageStoryAction(usageEvent.ItemId, usageEvent.UsageAnotherItemId,
                                    dialog);
                            }
                        }
                            // Story action type is unprecedented (maybe fix the story file)
                        else
                        {
                            // As with the other event kinds, an action type other than cut scene
                            // or dialog throws.
                            throw new ApplicationException("Unexpected story action type: " +
                                                           gameStateManager.GameWorldState.StoryState.StoryActions
                                                               [
                                                                   actionId].GetType());
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Checks whether a cut scene story action is valid or not
        /// </summary>
        /// <param name="cutScene">The cut scene to check</param>
        /// <returns>True if the cut scene is valid</returns>
        private bool IsCutSceneValid(CutSceneProperties cutScene)
        {
            return true;
        }

        /// <summary>
        /// Checks whether a dialog story action is valid or not
        /// </summary>
        /// <param name="dialog">The dialog to check</param>
        /// <returns>True if the dialog is valid</returns>
        private bool IsDialogIsValid(DialogProperties dialog)
        {
            // A usage count of exactly zero makes the dialog unavailable. Other values, including
            // negative ones, pass this check.
            if (dialog.NumberOfUsageTimes == 0)
            {
                return false;
            }

            // An empty scene list means the dialog is available in any scene. Otherwise the list
            // is matched against the upper-cased current scene id, so its entries must be stored
            // in upper case to match.
            if (dialog.AvailableSceneIds.Count > 0 && !dialog.AvailableSceneIds.Contains(gameStateManager.CurrentScene.Id.ToUpper()))
            {
                return false;
            }

            return true;
        }


        #endregion
    }
}
