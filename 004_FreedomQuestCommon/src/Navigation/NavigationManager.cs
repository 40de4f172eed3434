/*
 * Drives the player's moment-to-moment interactions with the world, called once per frame through
 * Update. Update first drops event handlers that belong to scenes other than the current one, then
 * keeps a PlayerCharacterController bound to the current player character, and enables it only
 * while the game is Playing with no obstructive action, dialog or disabled interactions.
 * UpdateInteractions then fills three slots (world, primary item, secondary item) from the flags
 * reported by PlayerWorldInteractionManager plus checks on the object in hand, and DoInteractions
 * fires at most one slot per frame when its key is pressed, under a half-second cooldown.
 * ExecuteInteraction runs the story action, dispatches on the interaction kind, and raises
 * AnInteractionOccured, with executingInteraction shared so the use handlers can find their
 * target.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Entities;
using Tools.GameTypes.GameObjects.Items;
using FreedomQuest.Common.Scenes;

namespace FreedomQuest.Common.Navigation
{
    public class NavigationManager
    {
        GameStateManager gameStateManager;
        GameServices gameServices;
        PlayerWorldInteractionManager playerWorldInteractionManager;
        InteractionProperties worldInteraction;
        InteractionProperties primaryItemInteraction;
        InteractionProperties secondaryItemInteraction;
        /// <summary>
        /// Set by ExecuteInteraction just before dispatch and read by UseObjectInWorld and
        /// UseObjectInHandOnAnother to find the pointed object; it keeps its value after the
        /// interaction ends.
        /// </summary>
        InteractionProperties executingInteraction;
        PlayerCharacterController playerController;
        /// <summary>
        /// Cooldown in seconds, counted down by DoInteractions and reset to timeBetweenInteractions
        /// after each executed interaction and on every ClearInteractions, so input is ignored for
        /// half a second after an obstruction ends.
        /// </summary>
        float remainedTimeUntilAnotherInteraction;

        private const float timeBetweenInteractions = 0.5f;
        bool interactionsEnabled = true;
        /// <summary>
        /// Latch for the EnteringNewScene reset: the first such frame drops the controller and
        /// clears the flag, the next one sets it again, so while the state persists the controller
        /// is dropped on every other frame.
        /// </summary>
        bool controllerIsNotReset = true;

        public NavigationManager(GameStateManager gameStateManager, GameServices gameServices)
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            // Created once and kept for the manager's lifetime; it reports the pointed object and
            // the valid world interaction flags.
            playerWorldInteractionManager = new PlayerWorldInteractionManager(gameStateManager);
        }

        public PlayerWorldInteractionManager PlayerWorldInteractionManager
        {
            get { return playerWorldInteractionManager; }
        }

        public InteractionProperties WorldInteraction
        {
            get { return worldInteraction; }
        }

        public InteractionProperties PrimaryItemInteraction
        {
            get { return primaryItemInteraction; }
        }

        public InteractionProperties SecondaryItemInteraction
        {
            get { return secondaryItemInteraction; }
        }

        /// <summary>
        /// When false, Update disables the controller and UpdateInteractions clears all three slots
        /// and resets the cooldown.
        /// </summary>
        public bool InteractionsEnabled
        {
            get { return interactionsEnabled; }
            set { interactionsEnabled = value; }
        }
 
        /// <summary>
        /// Subscribers whose target is a Scene other than the current one are removed by
        /// CleanupEvents at the start of each Update.
        /// </summary>
        public event EventHandler<InteractionEventArgs> AnInteractionOccured;

        /// <summary>
        /// The player character is read from the current scene at raise time; the objects are
        /// passed in by ExecuteInteraction as captured before dispatch.
        /// </summary>
        private void RaiseAnInteractionOccured(Interactions interaction, GameObject objectInWorld, GameObject objectInHand)
        {
            if (AnInteractionOccured != null)
            {
                AnInteractionOccured(this, new InteractionEventArgs(gameStateManager.CurrentScene.Characters.PlayerCharacter, objectInHand, objectInWorld, interaction));
            }
        }

        /// <summary>
        /// Runs the interaction directly, bypassing the key checks, the cooldown and the
        /// Playing/obstruction gates of Update, and leaves the cooldown unchanged.
        /// </summary>
        public void ImitateInteraction(InteractionProperties interaction)
        {
            ExecuteInteraction(interaction);
        }

        public void Update(float elapsedTime)
        {
            // Runs before anything can raise the event this frame, so handlers of a scene already
            // left are not called.
            CleanupEvents();

            if (gameStateManager.CurrentGameState == GameStates.EnteringNewScene && controllerIsNotReset)
            {
                playerController = null;
                controllerIsNotReset = false;
            }
            else
            {
                controllerIsNotReset = true;
            }

            // Without a player there is nothing to control, so the slots are cleared and the
            // controller is neither created nor updated.
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
            {
                ClearInteractions();
                return;
            }

            // Rebuilt whenever it was dropped or is bound to a character that is no longer the
            // scene's player, so input always drives the current player.
            if (playerController == null || playerController.Character != gameStateManager.CurrentScene.Characters.PlayerCharacter)
            {
                playerController = new PlayerCharacterController(gameStateManager.CurrentScene.Characters.PlayerCharacter, gameServices.InputServices, gameStateManager.CameraDirector);    
            }

            // Only in this branch can keys execute interactions; in the other branch the
            // controller is still updated, but disabled.
            if (gameStateManager.CurrentGameState == GameStates.Playing && !PlayerDoingAnObstructiveAction && !IsThereAnObstructiveDialog && interactionsEnabled)
            {
                playerController.Enabled = true;
                playerController.Update(elapsedTime);

                playerWorldInteractionManager.Update(elapsedTime);

                // Slots are computed before DoInteractions so a key press acts on what is valid
                // this frame.
                UpdateInteractions();
                DoInteractions(elapsedTime);
            }
            else
            {
                playerController.Enabled = false;
                playerController.Update(elapsedTime);

                // Still called so the displayed slots stay current; with an obstruction, dialog or
                // disabled interactions it clears them and resets the cooldown, while in a
                // non-Playing state without those it fills them but nothing executes them.
                UpdateInteractions();

                // While a conversation with the held character is running, the player keeps
                // looking at the object in hand.
                if (gameStateManager.StoryManager.IsTalkingToCharacterInHand)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.AnimationManager.LookAtTarget = gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object;
                }
            }
        }

        /// <summary>
        /// Obstructive UI is checked first so it counts even while loading; without a scene or
        /// player, or while loading, the answer is false, otherwise the held-object manager
        /// decides.
        /// </summary>
        public bool PlayerDoingAnObstructiveAction
        {
            get
            {
                if (gameStateManager.IsInObstructiveUI)
                {
                    return true;
                }


                if (gameStateManager.CurrentGameState == GameStates.LoadingNewScene || gameStateManager.CurrentScene == null || gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
                {
                    return false;
                }
                else
                {
                    return gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.IsDoingAnObstructiveAction;
                }
            }
        }

        private bool IsThereAnObstructiveDialog
        {
            get
            {
                // Ordinary dialogs and other story states do not block interactions; only these
                // three do.
                return gameStateManager.StoryManager.CurrentState == Story.StoryStates.ObstructiveDialog ||
                    gameStateManager.StoryManager.CurrentState == Story.StoryStates.CutScene || 
                    gameStateManager.StoryManager.CurrentState == Story.StoryStates.DialogMultiChoice;
            }
        }

        private void UpdateInteractions()
        {
            // Same conditions as the gate in Update, checked here too because the else branch
            // there also calls this method.
            if (PlayerDoingAnObstructiveAction || IsThereAnObstructiveDialog || !interactionsEnabled)
            {
                ClearInteractions();
                return;
            }

            // Starts from the world-side flags and ORs in those that depend on the object in hand.
            var playerInteractions = playerWorldInteractionManager.ValidInteractions;
            var player = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            var objectInHand = player.ObjectInHandManager.Object;
            var objectInWorld = playerWorldInteractionManager.InteractableObject;

            if (objectInHand != null && player.ObjectInHandManager.CanThrowObject)
            {
                playerInteractions |= Interactions.ThrowObjectInHand;
            }

            // For a held item, usage on the pointed item takes precedence over self usage, so at
            // most one of the two flags is added here.
            if (objectInHand != null && objectInHand is Item)
            {
                if (GetObjectUsageOnAnotherItem(objectInHand as Item, objectInWorld as Item) != null)
                {
                    playerInteractions |= Interactions.UseObjectInHandOnAnother;
                }
                else if (GetItemSelfUsage(objectInHand as Item) != null)
                {
                    playerInteractions |= Interactions.UseObjectInHandOnSelf;
                }
            }

            // A held character offers talking only if the story has a talk event keyed by its
            // character id, and its usages come from its ItemProperties.
            if (objectInHand != null && objectInHand is Character)
            {
                if (gameStateManager.StoryManager.StoryEvents.TalkEvents.ContainsKey((objectInHand as Character).CharacterProperties.Id))
                {
                    playerInteractions |= Interactions.TalkToObjectInHand;
                }

                if (GetObjectUsageOnAnotherItem(objectInHand, objectInWorld as Item) != null)
                {
                    playerInteractions |= Interactions.UseObjectInHandOnAnother;
                }
            }


            // Unlike ClearInteractions, this path leaves the cooldown running.
            if (playerInteractions == Interactions.None)
            {
                worldInteraction = null;
                primaryItemInteraction = null;
                secondaryItemInteraction = null;
                return;
            }

            // World slot priority is pickup, then talk, then use; for example flags holding both
            // PickupObjectInWorld and UseObjectInWorld show only the pickup.
            if ((playerInteractions & Interactions.PickupObjectInWorld) != 0)
            {
                var interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("PickupObjectInWorld");
                worldInteraction = new InteractionProperties(Interactions.PickupObjectInWorld, objectInWorld, objectInHand, interactionGuide);
            }
            else if ((playerInteractions & Interactions.TalkToCharacterInWorld) != 0)
            {
                var interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("TalkToCharacterInWorld");
                worldInteraction = new InteractionProperties(Interactions.TalkToCharacterInWorld, objectInWorld, objectInHand, interactionGuide);
            }
            else if ((playerInteractions & Interactions.UseObjectInWorld) != 0)
            {
                // Looks for a custom usage name on the pointed object that needs no second object,
                // and falls back to the generic guide when none is found or its text is empty.
                var interactionGuide = GetUsageText(objectInWorld, null, GameInputActions.Interaction);
                if (interactionGuide == null || string.IsNullOrEmpty(interactionGuide.Value))
                {
                    interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("UseObjectInWorld");    
                }
                
                worldInteraction = new InteractionProperties(Interactions.UseObjectInWorld, objectInWorld, objectInHand, interactionGuide);
            }
            else
            {
                worldInteraction = null;
            }



            // Primary slot priority is give, then use on another, then talk to the held character,
            // then use on self.
            if ((playerInteractions & Interactions.GiveObjectInHandToCharacter) != 0)
            {
                var interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("GiveObjectInHand");
                primaryItemInteraction = new InteractionProperties(Interactions.GiveObjectInHandToCharacter, objectInWorld, objectInHand, interactionGuide);
            }
            else if ((playerInteractions & Interactions.UseObjectInHandOnAnother) != 0)
            {
                // Only a null result falls back to the generic guide here; a text with an empty
                // value is kept.
                var interactionGuide = GetUsageText(objectInHand, objectInWorld, GameInputActions.PrimaryItemAction);  
                if (interactionGuide == null)
                {
                    interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("UseObjectInHand");
                }

                primaryItemInteraction = new InteractionProperties(Interactions.UseObjectInHandOnAnother, objectInWorld, objectInHand, interactionGuide);
            }
            else if ((playerInteractions & Interactions.TalkToObjectInHand) != 0)
            {                
                var interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("TalkToObjectInHand");
                primaryItemInteraction = new InteractionProperties(Interactions.TalkToObjectInHand, null, objectInHand, interactionGuide);
            }
            else if ((playerInteractions & Interactions.UseObjectInHandOnSelf) != 0)
            {
                var interactionGuide = GetUsageText(objectInHand, null, GameInputActions.PrimaryItemAction);
                if (interactionGuide == null || string.IsNullOrEmpty(interactionGuide.Value))
                {
                    interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("UseObjectInHand");
                }

                primaryItemInteraction = new InteractionProperties(Interactions.UseObjectInHandOnSelf, null, objectInHand, interactionGuide);
            }
            else
            {
                primaryItemInteraction = null;
            }

            // The secondary slot only ever holds a throw.
            if ((playerInteractions & Interactions.ThrowObjectInHand) != 0)
            {
                var interactionGuide = gameServices.UIServices.ContentProvider.GetGuideText("ThrowObjectInHand");
                secondaryItemInteraction = new InteractionProperties(Interactions.ThrowObjectInHand, null, objectInHand, interactionGuide);
            }
            else
            {
                secondaryItemInteraction = null;
            }
        }

        private void ClearInteractions()
        {
            worldInteraction = null;
            primaryItemInteraction = null;
            secondaryItemInteraction = null;

            remainedTimeUntilAnotherInteraction = timeBetweenInteractions;
        }

        /// <summary>
        /// Resolves the id of the second object, then returns the text of the first usage with a
        /// custom name whose AnotherItemId equals that id, or that has an empty AnotherItemId when
        /// there is no second object; the comparison is exact and case-sensitive, and null is
        /// returned when nothing matches.
        /// </summary>
        private SyroZo.UI.Localization.ILocalizedContent<string> GetUsageText(GameObject interactableObject, GameObject anotherObject, GameInputActions key)
        {
            string anotherItemId = null;
            if (anotherObject != null)
            {
                if (anotherObject is Item)
                {
                    anotherItemId = (anotherObject as Item).ItemProperties.Id;
                }
                else if (anotherObject is Character)
                {
                    anotherItemId = (anotherObject as Character).CharacterProperties.Id;
                }
                else
                {
                    throw new ApplicationException("Unexpected object type: " + anotherObject.GetType());
                }
            }


            List<ItemUsageProperties> interactionProperties = null;
            if (interactableObject is Item)
            {
                interactionProperties = (interactableObject as Item).ItemProperties.InteractionProperties.ItemUsages;
            }
            else if (interactableObject is Character)
            {
                // For a character the usages are read from its ItemProperties, the same source
                // GetObjectUsageOnAnotherItem uses.
                interactionProperties = (interactableObject as Character).ItemProperties.InteractionProperties.ItemUsages;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + interactableObject.GetType());
            }


            foreach(var usage in interactionProperties)
            {
                if (!string.IsNullOrEmpty(usage.CustomUsageNameId))
                {
                    if (usage.AnotherItemId == anotherItemId || (string.IsNullOrEmpty(usage.AnotherItemId) && anotherItemId == null))
                    {
                        return gameServices.UIServices.ContentProvider.GetUsageText(usage.CustomUsageNameId, key);
                    }
                }
            }
                    
            return null;
        }

        /// <summary>
        /// The cooldown may go negative and keeps falling while no key is pressed; e.g. from 0.5
        /// with 0.2-second frames it reads 0.3, 0.1, then -0.1, and keys are checked only on that
        /// third frame.
        /// </summary>
        private void DoInteractions(float elapsedTime)
        {
            remainedTimeUntilAnotherInteraction -= elapsedTime;
            
            if (remainedTimeUntilAnotherInteraction > 0)
            {
                return;
            }

            // Checked in this order, so when several keys are pressed in one frame only the world
            // interaction runs.
            if (worldInteraction != null && gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
            {
                remainedTimeUntilAnotherInteraction = timeBetweenInteractions;
                ExecuteInteraction(worldInteraction);
            }
            else if(primaryItemInteraction != null && gameServices.InputServices.IsKeyPressed(GameActionKey.PrimaryItemAction))
            {
                remainedTimeUntilAnotherInteraction = timeBetweenInteractions;
                ExecuteInteraction(primaryItemInteraction);
            }
            else if (secondaryItemInteraction != null && gameServices.InputServices.IsKeyPressed(GameActionKey.SecondaryItemAction))
            {
                remainedTimeUntilAnotherInteraction = timeBetweenInteractions;
                ExecuteInteraction(secondaryItemInteraction);
            }
        }

        private void ExecuteInteraction(InteractionProperties interaction)
        {
            var objectInWorld = interaction.ObjectInWorld;
            var objectInHand = interaction.ObjectInHand;

            // The story action runs before the game effect, while the participants are still where
            // they were.
            gameStateManager.StoryManager.RunStoryActionForInteraction(interaction);

            var player = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            // Must be stored before the switch because the use handlers read their target from it.
            executingInteraction = interaction;
            switch (interaction.Interaction)
            {
                // None and unknown values throw after the story action has already run.
                case Interactions.None:
                default:
                    throw new ApplicationException("Unexpected interaction: " + interaction);

                case Interactions.UseObjectInWorld:
                    UseObjectInWorld();
                    break;

                case Interactions.PickupObjectInWorld:
                    // The look target is cleared before the pickup.
                    player.AnimationManager.LookAtTarget = null;
                    player.ObjectInHandManager.Pickup(interaction.ObjectInWorld, gameStateManager.CurrentScene);
                    break;

                case Interactions.TalkToCharacterInWorld:
                    TalkToCharacterInWorld();
                    break;

                case Interactions.TalkToObjectInHand:
                    TalkToCharacterInHand();
                    break;

                case Interactions.ThrowObjectInHand:
                    player.ObjectInHandManager.Drop(gameStateManager.CurrentScene, 10);
                    break;

                case Interactions.GiveObjectInHandToCharacter:
                    player.ObjectInHandManager.Give(interaction.ObjectInWorld as Character, gameStateManager.CurrentScene);
                    break;

                case Interactions.UseObjectInHandOnAnother:
                    UseObjectInHandOnAnother();
                    break;

                case Interactions.UseObjectInHandOnSelf:
                    UseObjectInHandOnSelf();
                    break;
            }

            // Listeners receive the objects captured before dispatch, even if the interaction
            // removed or disabled them.
            RaiseAnInteractionOccured(interaction.Interaction, objectInWorld, objectInHand);
        }

        private void UseObjectInWorld()
        {
            // This reads the interaction that is being executed, including one passed to
            // ImitateInteraction.
            var item = executingInteraction.ObjectInWorld as Item;
            if (item == null)
            {
                throw new ApplicationException("The object is not an item to be used.");
            }

            var usageProperties = GetItemSelfUsage(item);
            
            DoItemUsage(usageProperties, item, null);
        }

        /// <summary>
        /// Removes each participant whose flag asks for it from the scene list matching its type,
        /// clears the player's ObjectInHand if it was that participant and disables it; then
        /// creates the usage's items, putting pickable ones in the player's hand and placing the
        /// others in the scene.
        /// </summary>
        private void DoItemUsage(ItemUsageProperties usageProperties, GameObject primaryItem, Item secondaryItem)
        {
            if (usageProperties.RemoveFirstParticipantAfterUsage && primaryItem != null)
            {
                if (primaryItem is Item)
                {
                    gameStateManager.CurrentScene.Items.Remove(primaryItem as Item);
                }
                else if (primaryItem is Character)
                {
                    gameStateManager.CurrentScene.Characters.Remove(primaryItem as Character);
                }
                else
                {
                    throw new ApplicationException("Unexpected object type: " + primaryItem);
                }

                // GameplayProperties.ObjectInHand is cleared directly here rather than through
                // ObjectInHandManager.
                if (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand == primaryItem)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand = null;
                }
                primaryItem.ThisEnabled = false;
            }

            if (usageProperties.RemoveSecondParticipantAfterUsage && secondaryItem != null)
            {
                gameStateManager.CurrentScene.Items.Remove(secondaryItem);

                if (gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand == secondaryItem)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand = null;
                }
                secondaryItem.ThisEnabled = false;
            }

            // Each created item is built by the entity factory from its description in the usage.
            foreach (var createdItem in usageProperties.CreatedItems)
            {
                var createdItemEntity = gameServices.GameEntityFactory.CreateItem(createdItem);

                if (createdItemEntity.ItemProperties.InteractionProperties.CanBePickedUp)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.PutObjectInHand(createdItemEntity, gameStateManager.CurrentScene);
                }
                else
                {
                    // Items that cannot be picked up take the second participant's transform when
                    // there is one, otherwise the first's; e.g. combining a held item with a
                    // pointed one places the result where the pointed one stood.
                    if (secondaryItem != null)
                    {
                        createdItemEntity.WorldTransformation = secondaryItem.WorldTransformation;
                    }
                    else
                    {
                        createdItemEntity.WorldTransformation = primaryItem.WorldTransformation;
                    }

                    createdItemEntity.ThisEnabled = true;
                    ((IPickableObject)createdItemEntity).PhysicsMode = PhysicsModes.Default;

                    gameStateManager.CurrentScene.Items.Add(createdItemEntity);
                }

            }
        }

        private void UseObjectInHandOnAnother()
        {
            // The held object comes from the player's gameplay properties, not from the
            // interaction being executed.
            var objectInHand = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;
            // The target is taken from the interaction that is running.
            var pointedItem = executingInteraction.ObjectInWorld as Item;

            if (pointedItem == null)
            {
                throw new ApplicationException("The object in world is not an item to be used.");
            }


            // The usage is looked up again at execution time, from the same data
            // UpdateInteractions used.
            var usageProperties = GetObjectUsageOnAnotherItem(objectInHand, pointedItem);
            DoItemUsage(usageProperties, objectInHand, pointedItem);
        }

        private void UseObjectInHandOnSelf()
        {
            // Self usage is only defined for items, so a held character throws here.
            var item = gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand as Item;
            if (item == null)
            {
                throw new ApplicationException("The object in hand is not an item to be used.");
            }

            var usageProperties = GetItemSelfUsage(item);

            DoItemUsage(usageProperties, item, null);
        }

        private void TalkToCharacterInWorld()
        {

        }

        private void TalkToCharacterInHand()
        {

        }


        /// <summary>
        /// Returns the item id or character id, throwing for any other GameObject type.
        /// </summary>
        private static string GetObjectId(GameObject gameObject)
        {
            if (gameObject is Item)
            {
                return (gameObject as Item).ItemProperties.Id;
            }
            else if (gameObject is Character)
            {
                return (gameObject as Character).CharacterProperties.Id;
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
            }
        }

        /// <summary>
        /// Returns the first usage with an empty AnotherItemId, so the order of ItemUsages decides
        /// which self usage applies; null when there is none.
        /// </summary>
        private static ItemUsageProperties GetItemSelfUsage(Item item)
        {
            foreach (var usage in item.ItemProperties.InteractionProperties.ItemUsages)
            {
                if (string.IsNullOrEmpty(usage.AnotherItemId))
                {
                    return usage;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for a missing target before checking the type of gameObject, so a null
        /// pointed item never throws here.
        /// </summary>
        private ItemUsageProperties GetObjectUsageOnAnotherItem(GameObject gameObject, Item anotherItem)
        {
            if (anotherItem == null)
            {
                return null;
            }

            List<ItemUsageProperties> itemUsages = null;
            if (gameObject is Item)
            {
                itemUsages = (gameObject as Item).ItemProperties.InteractionProperties.ItemUsages;
            }
            else if (gameObject is Character)
            {
                itemUsages = (gameObject as Character).ItemProperties.InteractionProperties.ItemUsages;
            }
            else
            {
                throw new ApplicationException("Invalid object type: " + gameObject.GetType());
            }

            foreach (var usage in itemUsages)
            {
                // Case-insensitive match, first hit wins; for example a usage naming "key" matches
                // an item with id "Key".
                if (string.Compare(usage.AnotherItemId, anotherItem.ItemProperties.Id, true) == 0)
                {
                    return usage;
                }
            }

            return null;
        }

        /// <summary>
        /// Iterates the array returned by GetInvocationList, so unsubscribing inside the loop does
        /// not disturb it; handlers whose target is not a Scene are kept.
        /// </summary>
        void CleanupEvents()
        {
            if (AnInteractionOccured == null)
            {
                return;
            }

            foreach (var i in AnInteractionOccured.GetInvocationList())
            {
                if (i.Target is Scene && gameStateManager.CurrentScene != (i.Target as Scene))
                {
                    AnInteractionOccured -= i as EventHandler<InteractionEventArgs>;
                }
            }
        }
    }
}
