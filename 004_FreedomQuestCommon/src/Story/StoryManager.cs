/*
 * Turns player interactions into story actions and plays them as dialogs, multi-choice dialogs and
 * cut-scenes, driven by a small state machine. RunStoryActionForInteraction finds the usage or
 * talk event for an interaction in the StoryEventCollection. It hands that event's action list to
 * ExecuteActionList, which picks one cut-scene, one dialog or a choice menu. PlayDialog,
 * PlayCutScene and ShowMultiChoice store the active object in a field and set currentState. Update
 * runs each frame: it advances whatever is active, follows each finished item's
 * NextActionProperties, and lets story events advance only in Standby or NonObstructiveDialog.
 * Dialog, CutScene and MultiChoiceDialog are built with this manager, which gives them the forms,
 * services and internal Raise methods.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.InGame;
using Tools.GameTypes.Story;
using Tools.GameTypes.Story.StoryActions;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// Holds at most one current dialog, one cut-scene and one multi-choice dialog at a time.
    /// Starting a new dialog or cut-scene stops the current dialog first.
    /// </summary>
    public class StoryManager
    {
        /// <summary>
        /// Set while a choice menu is open. Update clears it when the menu finishes or the player
        /// dies.
        /// </summary>
        MultiChoiceDialog currentMultiChoiceDialog;
        GameStateManager gameStateManager;
        GameServices gameServices;
        DialogForm dialogForm;
        CutSceneForm cutSceneForm;
        StoryFile storyFile;
        StoryEventCollection storyEvents;
        /// <summary>
        /// Starts in Standby. Update reads it to decide whether story events advance, and Paused
        /// skips the whole update.
        /// </summary>
        StoryStates currentState = StoryStates.Standby;
        /// <summary>
        /// Set when a talk with the character in hand starts. Recomputed each frame from the
        /// speakers of the running dialog, and cleared when a chain ends with no next action, on
        /// the player's death, or on reset.
        /// </summary>
        bool isTalkingToCharacterInHand = false;


        /// <summary>
        /// Raised when a cut-scene is about to start playing.<br/>
        /// Contains a string with the id of the cut-scene which is about to play.
        /// </summary>
        public event EventHandler<CutSceneEventArgs> CutSceneStarted;

        /// <summary>
        /// Raised when a cut-scene has finished playing.<br/>
        /// Contains a string with the id of the cut-scene which has finished playing.
        /// </summary>
        public event EventHandler<CutSceneEventArgs> CutSceneEnded;


        /// <summary>
        /// Raised when a dialog is about to start playing.<br/>
        /// Contains a string with the id of the dialog which is about to play.
        /// </summary>
        public event EventHandler<DialogEventArgs> DialogStarted;

        /// <summary>
        /// Raised when a dialog has finished playing.<br/>
        /// Contains a string with the id of the dialog which has finished playing.
        /// </summary>
        public event EventHandler<DialogEventArgs> DialogEnded;


        /// <summary>
        /// Set by PlayCutScene and kept until Update sees it Finished. While it is set,
        /// ShowMultiChoice refuses to open a menu.
        /// </summary>
        CutScene currentCutScene;
        /// <summary>
        /// The running dialog; cleared when it finishes, when another dialog, cut-scene or menu
        /// replaces it, or when the player dies.
        /// </summary>
        Dialog currentDialog;

        public StoryManager(GameServices gameServices, GameStateManager gameStateManager)
        {
            this.gameServices = gameServices;

            // The story file is loaded once, when the manager is created.
            this.storyFile = gameServices.GameEntityFactory.LoadStory();

            this.gameStateManager = gameStateManager;

            this.storyEvents = new StoryEventCollection(gameStateManager);
        }

        private void FindAndExecuteStoryActions()
        {
        }


        /// <summary>
        /// Looks up the usage event keyed by the world item's id alone, with null as the second id.
        /// ObjectInWorld must be an Item, or the cast gives null and the property access throws.
        /// </summary>
        private void RunStoryActionForUseObjectInWorld(InteractionProperties interaction)
        {
            ItemUsageEvent usageEvent = storyEvents.UsageEvents.GetUsageEvent((interaction.ObjectInWorld as Item).ItemProperties.Id, null);

            if (usageEvent != null)
            {
                ExecuteActionList(usageEvent.StoryActions);
            }
        }

        private void RunStoryActionForUseObjectInHandOnSelf(InteractionProperties interaction)
        {
            // Ignores the interaction and keys the lookup on the item the player holds. That
            // object must be an Item.
            ItemUsageEvent usageEvent = storyEvents.UsageEvents.GetUsageEvent((gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Item).ItemProperties.Id, null);

            if (usageEvent != null)
            {
                ExecuteActionList(usageEvent.StoryActions);
            }
        }

        /// <summary>
        /// The object in hand may be an item or a character; its id becomes the first key and the
        /// world item's id the second. Any other type throws.
        /// </summary>
        private void RunStoryActionForUseObjectInHandOnAnother(InteractionProperties interaction)
        {
            string objectInHandId = null;
            GameObject objectInHand = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;

            if (objectInHand is Item)
            {
                objectInHandId = (objectInHand as Item).ItemProperties.Id;
            }
            else if (objectInHand is Character)
            {
                objectInHandId = (objectInHand as Character).CharacterProperties.Id;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + objectInHand.GetType());
            }

            ItemUsageEvent usageEvent = storyEvents.UsageEvents.GetUsageEvent(objectInHandId, (interaction.ObjectInWorld as Item).ItemProperties.Id);

            if (usageEvent != null)
            {
                ExecuteActionList(usageEvent.StoryActions);
            }
        }

        private void RunStoryActionForTalkToObjectInHand(InteractionProperties interaction)
        {
            Character character = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Character;

            if (character == null)
            {
                throw new ApplicationException("The object in hand is not a character.");
            }

            // The flag is set before the lookup, so it stays true even when the character has no
            // talk event.
            isTalkingToCharacterInHand = true;

            TalkEvent talkEvent = null;
            // The id is absent from TalkEvents when the character has nothing to say; talkEvent
            // then stays null and nothing runs.
            storyEvents.TalkEvents.TryGetValue(character.CharacterProperties.Id, out talkEvent);

            if (talkEvent != null)
            {
                ExecuteActionList(talkEvent.StoryActions);
            }
        }

        /// <summary>
        /// Runs the talk event of the character in the world, as for a character in the hand, but
        /// without marking the player as talking to the character in hand.
        /// </summary>
        private void RunStoryActionForTalkToCharacterInWorld(InteractionProperties interaction)
        {
            TalkEvent talkEvent = null;
            storyEvents.TalkEvents.TryGetValue((interaction.ObjectInWorld as Character).CharacterProperties.Id, out talkEvent);

            if (talkEvent != null)
            {
                ExecuteActionList(talkEvent.StoryActions);
            }
        }

        /// <summary>
        /// Picks what to play from an event's actions. Duplicates by Id are dropped, keeping the
        /// first. Dialogs are collected until the first cut-scene, which plays at once and discards
        /// every dialog. With no cut-scene, zero dialogs do nothing and one dialog plays. With
        /// several, the dialogs spoken by the player are kept: one plays, more open a choice menu,
        /// and none plays the first dialog. Example: [D1 by an NPC, D2 by the player, D3 by the
        /// player] opens a menu of D2 and D3; [D1 by an NPC, D2 by an NPC] plays D1.
        /// </summary>
        private void ExecuteActionList(List<StoryActionProperties> actions)
        {
            // Remove duplicate story actions
            List<StoryActionProperties> storyActionPropertiesCollection = actions;
            // Building a new list leaves the event's own StoryActions list unchanged.
            actions = new List<StoryActionProperties>();

            foreach (StoryActionProperties storyActionProperties in storyActionPropertiesCollection)
            {
                if (!ListContainsAction(actions, storyActionProperties))
                {
                    actions.Add(storyActionProperties);
                }
            }

            List<DialogProperties> dialogs = new List<DialogProperties>();

            foreach (StoryActionProperties storyActionProperties in actions)
            {
                if (storyActionProperties is DialogProperties)
                {
                    dialogs.Add(storyActionProperties as DialogProperties);
                }

                if (storyActionProperties is CutSceneProperties)
                {
                    PlayCutScene(storyActionProperties as CutSceneProperties);
                    // Returning here means actions after the first cut-scene are never looked at.
                    return;
                }
            }

            if (dialogs.Count == 0)
            {
                return;
            }
            else if (dialogs.Count == 1)
            {
                PlayDialog(dialogs[0]);
                return;
            }

            Character playerCharacter = gameStateManager.CurrentScene.Characters.PlayerCharacter;

            List<DialogProperties> playerRelevantDialogs = new List<DialogProperties>();
            foreach (DialogProperties dialog in dialogs)
            {
                // A dialog counts as the player's line when its speaker id equals the player
                // character's id.
                if (dialog.SpeakingObjectId == playerCharacter.CharacterProperties.Id)
                {
                    playerRelevantDialogs.Add(dialog);
                }
            }

            if (playerRelevantDialogs.Count > 0)
            {
                if (playerRelevantDialogs.Count == 1)
                {
                    PlayDialog(playerRelevantDialogs[0]);
                }
                else
                {
                    ShowMultiChoice(playerRelevantDialogs);
                }
            }
            else
            {
                PlayDialog(dialogs[0]);
            }
        }

        /// <summary>
        /// A linear scan by Id, so removing duplicates costs time quadratic in the number of
        /// actions.
        /// </summary>
        private static bool ListContainsAction(List<StoryActionProperties> actions, StoryActionProperties action)
        {
            foreach (StoryActionProperties storyAction in actions)
            {
                if (storyAction.Id == action.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the NextActionProperties of a finished dialog or cut-scene. Only dialogs and
        /// cut-scenes can be chained; any other type throws.
        /// </summary>
        private void ExecuteStoryAction(StoryActionProperties storyActionProperties)
        {
            if (storyActionProperties is DialogProperties)
            {
                PlayDialog(storyActionProperties as DialogProperties);
            }
            else if (storyActionProperties is CutSceneProperties)
            {
                PlayCutScene(storyActionProperties as CutSceneProperties);
            }
            else
            {
                throw new ApplicationException("Unexpected action properties type: " + storyActionProperties.GetType());
            }
        }

        /// <summary>
        /// Refuses to interrupt a dialog that is obstructive and not yet finished. A finished or
        /// non-obstructive dialog is stopped and dropped. Any existing cut-scene is replaced
        /// without a check.
        /// </summary>
        public void PlayCutScene(CutSceneProperties cutSceneProperties)
        {
            if (currentDialog != null)
            {
                if (!currentDialog.Finished && currentDialog.DialogProperties.IsObstructive)
                {
                    throw new InvalidOperationException("There is a call for playing a cut-scene while there is an obstructive dialog visible.");
                }

                currentDialog.Stop();
                currentDialog = null;
            }

            currentCutScene = new CutScene(cutSceneProperties, this);

            currentState = StoryStates.CutScene;
        }

        /// <summary>
        /// A dialog whose NumberOfUsageTimes is zero is skipped without any change of state.
        /// Otherwise the current dialog is handled as in PlayCutScene and the new Dialog becomes
        /// current.
        /// </summary>
        public void PlayDialog(DialogProperties dialogProperties)
        {
            if (dialogProperties.NumberOfUsageTimes == 0)
            {
                return;
            }
            
            if (currentDialog != null)
            {
                if (!currentDialog.Finished && currentDialog.DialogProperties.IsObstructive)
                {
                    throw new InvalidOperationException("There is a call for playing a dialog while there is an obstructive dialog visible.");
                }

                currentDialog.Stop();
                currentDialog = null;
            }

            currentDialog = new Dialog(dialogProperties, this);

            // While an unfinished cut-scene plays, the state stays CutScene, so the dialog runs
            // inside it. The state test comes first, so currentCutScene is only dereferenced when
            // the state is CutScene.
            if (currentState != StoryStates.CutScene || currentCutScene.Finished)
            {
                if (dialogProperties.IsObstructive)
                {
                    currentState = StoryStates.ObstructiveDialog;
                }
                else
                {
                    currentState = StoryStates.NonObstructiveDialog;
                }
            }
        }

        /// <summary>
        /// Stricter than PlayDialog. Any cut-scene object, finished or not, blocks the menu, and so
        /// does an obstructive current dialog even when it has finished. Only one menu may be open.
        /// </summary>
        public void ShowMultiChoice(List<DialogProperties> dialogChoices)
        {
            if (currentCutScene != null)
            {
                throw new ApplicationException("There is a cut-scene currently playing.");
            }

            if (currentMultiChoiceDialog != null)
            {
                throw new ApplicationException("There is a multi-choice dilaog currently visible.");
            }

            if (currentDialog != null)
            {
                if (currentDialog.DialogProperties.IsObstructive)
                {
                    throw new InvalidOperationException("There is a call for playing a dialog while there is an obstructive dialog visible.");
                }

                currentDialog.Stop();
                currentDialog = null;
            }

            currentMultiChoiceDialog = new MultiChoiceDialog(dialogChoices, this);

            currentState = StoryStates.DialogMultiChoice;
        }

        /// <summary>
        /// Makes the player and the other character face each other for the two talk interactions,
        /// then sends the interaction to its handler. Pickup, throw and give have no story actions
        /// here. Any other value throws.
        /// </summary>
        internal void RunStoryActionForInteraction(InteractionProperties interaction)
        {
            // Makes the player and the other character face each other before the story action
            // runs.
            if (interaction.Interaction == Interactions.TalkToObjectInHand)
            {
                Character playerCharacter = GameStateManager.CurrentScene.Characters.PlayerCharacter;
                // For a talk with the character in hand, the player looks at the held object and
                // that character looks back at the player.
                playerCharacter.AnimationManager.LookAtTarget = playerCharacter.ObjectInHandManager.Object;

                (playerCharacter.ObjectInHandManager.Object as Character).AnimationManager.LookAtTarget = playerCharacter;
            }

            if (interaction.Interaction == Interactions.TalkToCharacterInWorld)
            {
                Character playerCharacter = GameStateManager.CurrentScene.Characters.PlayerCharacter;
                // For a talk with a character in the world, the same facing is set up with
                // ObjectInWorld, which must be a Character.
                playerCharacter.AnimationManager.LookAtTarget = interaction.ObjectInWorld;

                (interaction.ObjectInWorld as Character).AnimationManager.LookAtTarget = playerCharacter;
            }

            switch (interaction.Interaction)
            {
                case Interactions.UseObjectInWorld:

                    RunStoryActionForUseObjectInWorld(interaction);

                    break;

                case Interactions.UseObjectInHandOnAnother:

                    RunStoryActionForUseObjectInHandOnAnother(interaction);

                    break;

                case Interactions.UseObjectInHandOnSelf:

                    RunStoryActionForUseObjectInHandOnSelf(interaction);

                    break;

                case Interactions.TalkToObjectInHand:

                    RunStoryActionForTalkToObjectInHand(interaction);

                    break;

                case Interactions.TalkToCharacterInWorld:

                    RunStoryActionForTalkToCharacterInWorld(interaction);

                    break;

                case Interactions.PickupObjectInWorld:
                case Interactions.ThrowObjectInHand:
                case Interactions.GiveObjectInHandToCharacter:
                    break;

                default:

                    throw new ApplicationException("Unexpected interaction type: " + interaction.Interaction);
            }
        }

        /// <summary>
        /// The order of steps matters. Stale scene handlers are removed first, then story events
        /// advance, then the menu, the player-death check, the dialog and the cut-scene are
        /// updated. Because death is checked before the dialog update, a dead player's dialog is
        /// stopped before it can chain to a next action.
        /// </summary>
        public void Update(float elapsedTime)
        {
            CleanupEvents();

            switch (currentState)
            {
                // Paused returns at once, so nothing advances or finishes while paused.
                case StoryStates.Paused:

                    return;

                case StoryStates.Standby:

                    // Update story events
                    storyEvents.Update(elapsedTime);

                    break;

                case StoryStates.NonObstructiveDialog:

                    // Update story events
                    storyEvents.Update(elapsedTime);

                    break;

                case StoryStates.ObstructiveDialog:
                    break;

                case StoryStates.DialogMultiChoice:
                    break;

                case StoryStates.CutScene:
                    break;
            }

            if (currentMultiChoiceDialog != null)
            {
                currentMultiChoiceDialog.Update(elapsedTime);

                if (currentMultiChoiceDialog.Finished)
                {
                    // A null selection means the menu closed without a choice, so the state simply
                    // returns to Standby.
                    DialogProperties dialogProperties = currentMultiChoiceDialog.SelectedDialog;
                    currentMultiChoiceDialog = null;

                    // The state is reset before PlayDialog so the chosen dialog sets its own
                    // obstructive or non-obstructive state.
                    currentState = StoryStates.Standby;

                    if (dialogProperties != null)
                    {
                        PlayDialog(dialogProperties);
                    }
                }
            }

            // Check if the player has died
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter != null &&
                gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                // On the player's death, any dialog is stopped and any menu is closed, and the
                // state returns to Standby. A running cut-scene is not touched here.
                if (currentDialog != null)
                {
                    currentDialog.Stop();
                    currentDialog = null;
                    currentState = StoryStates.Standby;
                }

                if (currentMultiChoiceDialog != null)
                {
                    currentMultiChoiceDialog.Close();
                    currentMultiChoiceDialog = null;
                    currentState = StoryStates.Standby;
                }

                isTalkingToCharacterInHand = false;
            }

            if (currentDialog != null)
            {
                currentDialog.Update(elapsedTime);

                if (currentDialog.Finished)
                {
                    // A dialog that finishes inside a cut-scene leaves the CutScene state in
                    // place, because only the two dialog states fall back to Standby.
                    if (currentState == StoryStates.NonObstructiveDialog || currentState == StoryStates.ObstructiveDialog)
                    {
                        currentState = StoryStates.Standby;
                    }

                    // The next action is read before the field is cleared, because
                    // ExecuteStoryAction may set currentDialog to the next dialog.
                    StoryActionProperties nextActionProperties = currentDialog.NextActionProperties;
                    currentDialog = null;

                    if (nextActionProperties != null)
                    {
                        ExecuteStoryAction(nextActionProperties);
                    }
                    else
                    {
                        isTalkingToCharacterInHand = false;
                    }
                }
                else
                {
                    // While a dialog runs, the flag is recomputed from the current speaker and the
                    // speaker of the next dialog.
                    Character talkingCharacter = currentDialog.SpeakingObject as Character;
                    DialogProperties dialogProperties = currentDialog.NextActionProperties as DialogProperties;

                    if (talkingCharacter != null && dialogProperties != null)
                    {
                        Character talkingToCharacter = Dialog.GetSpeakingObject(dialogProperties, gameStateManager) as Character;

                        if (talkingToCharacter != null)
                        {
                            Character playerCharacter = gameStateManager.CurrentScene.Characters.PlayerCharacter;
                            Character objectInHandCharacter = playerCharacter.ObjectInHandManager.Object as Character;

                            // The flag is true only when the player and the character in hand are
                            // the speaker and the listener, in either order. Example: player
                            // speaks and the next line belongs to the held character, so the flag
                            // is true; if the next line belongs to any other character, it is
                            // false.
                            if ((talkingCharacter == playerCharacter && talkingToCharacter == objectInHandCharacter) ||
                                (talkingCharacter == objectInHandCharacter && talkingToCharacter == playerCharacter))
                            {
                                isTalkingToCharacterInHand = true;
                            }
                            else
                            {
                                isTalkingToCharacterInHand = false;
                            }
                        }
                    }

                    // Outside a cut-scene, the state is set again from the current dialog each
                    // frame, so it matches the dialog's IsObstructive value.
                    if (currentState != StoryStates.CutScene)
                    {
                        if (currentDialog.DialogProperties.IsObstructive)
                        {
                            currentState = StoryStates.ObstructiveDialog;
                        }
                        else
                        {
                            currentState = StoryStates.NonObstructiveDialog;
                        }
                    }
                }
            }

            if (currentCutScene!=null)
            {
                currentCutScene.Update(elapsedTime);

                if (currentCutScene.Finished)
                {
                    currentState = StoryStates.Standby;
                                        
                    // Like the dialog case, the next action is read before the field is cleared. A
                    // chained cut-scene then becomes the new current cut-scene.
                    StoryActionProperties nextActionProperties = currentCutScene.NextActionProperties;
                    currentCutScene = null;

                    if (nextActionProperties != null)
                    {
                        ExecuteStoryAction(nextActionProperties);

                        // When one cut-scene leads straight into another, the new one is marked
                        // with PreviousActionWasCutScene. Example: A finishes with next action B,
                        // so currentCutScene becomes B with that flag set.
                        if (currentCutScene != null)
                        {
                            currentCutScene.PreviousActionWasCutScene = true;
                        }
                    }
                    else
                    {
                        isTalkingToCharacterInHand = false;
                    }
                }
            }
        }

        /// <summary>
        /// Drops the current cut-scene, dialog and menu without calling Stop or Close on them. It
        /// then returns to Standby, clears the talk flag and removes stale scene handlers.
        /// </summary>
        internal void ResetState()
        {
            if (currentCutScene != null)
            {
                currentCutScene = null;
            }

            if (currentDialog != null)
            {
                currentDialog = null;
            }

            if (currentMultiChoiceDialog != null)
            {
                currentMultiChoiceDialog = null;
            }

            currentState = StoryStates.Standby;
            isTalkingToCharacterInHand = false;

            CleanupEvents();
        }

        /// <summary>
        /// For each of the four events, removes every handler whose target is a Scene other than
        /// the current scene. Handlers on other objects, and static handlers whose Target is null,
        /// are kept. GetInvocationList returns an array, so handlers can be removed inside the
        /// loop.
        /// </summary>
        private void CleanupEvents()
        {
            // NOTE: This method is a fix to a memory leak problem caused by game state restore; in the first restore the scene destructor
            // gets called. But in the second restore the scene destructor is not called, and the story manager re-subscribes to the events. This
            // causes the old scenes to not get collected by the CLR garbage collector because the event collections still have references to them

            if (CutSceneStarted != null)
            {
                foreach (Delegate d in CutSceneStarted.GetInvocationList())
                {
                    if (d.Target is Scene)
                    {
                        if (gameStateManager.CurrentScene != (d.Target as Scene))
                        {
                            CutSceneStarted -= (EventHandler<CutSceneEventArgs>)d;
                        }
                    }
                }
            }

            if (CutSceneEnded != null)
            {
                foreach (Delegate d in CutSceneEnded.GetInvocationList())
                {
                    if (d.Target is Scene)
                    {
                        if (gameStateManager.CurrentScene != (d.Target as Scene))
                        {
                            CutSceneEnded -= (EventHandler<CutSceneEventArgs>)d;
                        }
                    }
                }
            }

            if (DialogStarted != null)
            {
                foreach (Delegate d in DialogStarted.GetInvocationList())
                {
                    if (d.Target is Scene)
                    {
                        if (gameStateManager.CurrentScene != (d.Target as Scene))
                        {
                            DialogStarted -= (EventHandler<DialogEventArgs>)d;
                        }
                    }
                }
            }

            if (DialogEnded != null)
            {
                foreach (Delegate d in DialogEnded.GetInvocationList())
                {
                    if (d.Target is Scene)
                    {
                        if (gameStateManager.CurrentScene != (d.Target as Scene))
                        {
                            DialogEnded -= (EventHandler<DialogEventArgs>)d;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each Raise method checks for subscribers first, because invoking an event with no
        /// handlers would throw. The id given is passed on unchanged in the event arguments.
        /// </summary>
        internal void RaiseCutSceneStarted(string cutSceneId) 
        {
            if (CutSceneStarted != null)
            {
                CutSceneStarted(this, new CutSceneEventArgs(cutSceneId));
            }
        }
        internal void RaiseCutSceneEnded(string cutSceneId)
        {
            if (CutSceneEnded != null)
            {
                CutSceneEnded(this, new CutSceneEventArgs(cutSceneId));
            }
        }
        internal void RaiseDialogStarted(string dialogId)
        {
            if (DialogStarted != null)
            {
                DialogStarted(this, new DialogEventArgs(dialogId));
            }
        }
        internal void RaiseDialogEnded(string dialogId) 
        {
            if (DialogEnded != null)
            {
                DialogEnded(this, new DialogEventArgs(dialogId));
            }
        }

        internal GameStateManager GameStateManager
        {
            get { return gameStateManager; }
        }

        internal GameServices GameServices
        {
            get { return gameServices; }
        }

        /// <summary>
        /// The constructor leaves this null; it is assigned from outside through the setter.
        /// </summary>
        internal DialogForm DialogForm
        {
            get { return dialogForm; }
            set { dialogForm = value; }
        }

        /// <summary>
        /// Like DialogForm, this starts as null and is only set through the setter.
        /// </summary>
        public CutSceneForm CutSceneForm
        {
            get { return cutSceneForm; }
            set { cutSceneForm = value; }
        }

        internal StoryFile StoryFile
        {
            get { return storyFile; }
        }

        /// <summary>
        /// The setter lets callers change the state directly, for example to Paused, without
        /// touching the current dialog, menu or cut-scene.
        /// </summary>
        public StoryStates CurrentState
        {
            get { return currentState; }
            set { currentState = value; }
        }

        public StoryEventCollection StoryEvents
        {
            get { return storyEvents; }
        }

        /// <summary>
        /// Read-only from outside; this class is the only one that changes the flag.
        /// </summary>
        public bool IsTalkingToCharacterInHand
        {
            get { return isTalkingToCharacterInHand; }
        }

        /// <summary>
        /// The speaker of the running dialog, or null when no dialog is current.
        /// </summary>
        public GameObject SpeakingObject
        {
            get
            {
                if (currentDialog == null)
                {
                    return null;
                }

                return currentDialog.SpeakingObject;
            }
        }
    }
}
