/*
 * Chooses, each frame, the one object in front of the player that can be interacted with and which
 * interactions apply, and points the player's look-at target at it. Update clears the choice
 * outside play, under obstructive UI or in cut scenes. Otherwise GetInteractableObject gathers
 * enabled items and non-player characters, filters them by horizontal distance, facing and height,
 * works out their interactions, and picks one. The previous choice is kept while it still has
 * interactions; otherwise the nearest in-range object with any interaction wins. The result is
 * exposed through InteractableObject and ValidInteractions.
 */
using System;
using System.Collections.Generic;

using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Story;

using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;

using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Navigation
{
    public class PlayerWorldInteractionManager
    {
        public PlayerWorldInteractionManager(GameStateManager gameStateManager)
        {
            this.gameStateManager = gameStateManager;
        }

        public void Update(float elapsedTime)
        {
            // Without a playing state or a player character there is nothing to choose, so the
            // previous choice is dropped.
            if (gameStateManager.CurrentGameState != GameStates.Playing || gameStateManager.CurrentScene.Characters.PlayerCharacter == null)
            {
                interactableObject = null;
                return;
            }

            if (gameStateManager.IsInObstructiveUI || gameStateManager.StoryManager.CurrentState == StoryStates.CutScene)
            {
                interactableObject = null;

                // During a conversation with the held character, the player keeps looking at it
                // even though nothing is selectable.
                if (gameStateManager.StoryManager.IsTalkingToCharacterInHand)
                {
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.AnimationManager.LookAtTarget =
                        gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object;
                }
                return;
            }

            interactableObject = GetInteractableObject(out validInteractions);
            // The look-at target is left alone when the choice is the held object, so the player
            // does not turn toward it.
            if (interactableObject == null || interactableObject != gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object)
            {
                gameStateManager.CurrentScene.Characters.PlayerCharacter.AnimationManager.LookAtTarget = interactableObject;
            }

            // With nothing in reach, a conversation with the held character still draws the
            // player's gaze to it.
            if (interactableObject == null && gameStateManager.StoryManager.IsTalkingToCharacterInHand)
            {
                gameStateManager.CurrentScene.Characters.PlayerCharacter.AnimationManager.LookAtTarget =
                    gameStateManager.CurrentScene.Characters.PlayerCharacter.ObjectInHandManager.Object;
            }
        }

        public GameObject InteractableObject
        {
            get { return interactableObject; }
        }

        public Interactions ValidInteractions
        {
            get { return validInteractions; }
        }

        private GameObject GetInteractableObject(out Interactions validInteractions)
        {
            Character playerCharacter = gameStateManager.CurrentScene.Characters.PlayerCharacter;
            Vector3 playerPosition = playerCharacter.PhysicalCharacter.RigidBody.Position;
            // Forward is local +Z rotated by the body's orientation.
            Vector3 playerDirection = Vector3.Normalize(Vector3.Transform(new Vector3(0, 0, 1), playerCharacter.PhysicalCharacter.RigidBody.Orientation));
            // Range scales with body width. A width of 0.8 gives a range of 1.0, so objects count
            // only between 0.25 and 1.0 horizontally.
            float interactionRange = playerCharacter.CharacterProperties.PhysicalProperties.Width * 1.25f;
            float interactionHeight = playerCharacter.CharacterProperties.PhysicalProperties.Height;

            List<GameObject> allInteractableObjects = GetAllInteractableObjects();

            List<InteractionInfo> objectsWithInRange = new List<InteractionInfo>();
            foreach (GameObject gameObject in allInteractableObjects)
            {
                InteractionInfo info;
                if (IsObjectInInteractionRange(gameObject, playerPosition, playerDirection, interactionRange, interactionHeight, out info))
                {
                    info.InteractableObject = gameObject;
                    objectsWithInRange.Add(info);
                }
            }

            // Check the current interactable object first to see if it is still interactable.
            foreach (InteractionInfo info in objectsWithInRange)
            {
                // Every entry is validated here unless the current choice is found first, so the
                // later loop can read Interactions after sorting.
                ValidateInteraction(info);
                if (info.InteractableObject == interactableObject && info.Interactions != Interactions.None)
                {
                    validInteractions = info.Interactions;
                    return info.InteractableObject;
                }
            }

            // All available objects are set, now sort best choice first.
            objectsWithInRange.Sort(new InRangeObjectComparer());

            // We now need the valid interactions for the closest game oubject.
            foreach (InteractionInfo obj in objectsWithInRange)
            {
                // The first entry after sorting that has any interaction wins, so a nearer object
                // with none is skipped.
                if (obj.Interactions != Interactions.None)
                {
                    validInteractions = obj.Interactions;
                    return obj.InteractableObject;
                }
            }

            // We found no interactable object.
            validInteractions = Interactions.None;
            return null;
        }

        private bool IsObjectInInteractionRange(GameObject gameObject, Vector3 playerPosition, Vector3 playerDirection, float interactionRange, float interactionHeight, out InteractionInfo info)
        {
            // Items are measured at their usage position, and characters at half their height
            // above their origin; any other type throws.
            if (gameObject is Item)
            {
                Item item = gameObject as Item;
                Vector3 objectPosition = item.ItemUsagePosition;
                return IsObjectInInteractionRange(objectPosition, playerPosition, playerDirection, interactionRange, interactionHeight, out info);
            }
            else if (gameObject is Character)
            {
                Character character = gameObject as Character;
                Vector3 objectPosition = character.WorldTransformation.Translation + new Vector3(0, character.CharacterProperties.PhysicalProperties.Height / 2.0f, 0);
                return IsObjectInInteractionRange(objectPosition, playerPosition, playerDirection, interactionRange, interactionHeight, out info);
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
            }
        }

        private bool IsObjectInInteractionRange(Vector3 objectPosition, Vector3 playerPosition, Vector3 playerDirection, float interactionRange, float interactionHeight, out InteractionInfo info)
        {
            info = new InteractionInfo();

            Vector3 objectDirection = objectPosition - playerPosition;
            objectDirection.Y = 0; // Not include height because height is measured differently.
            info.HorizontalDistance = objectDirection.Length();

            // The distance we need is the distance between the object and the player, not between the origins of the two.
            if (info.HorizontalDistance < interactionRange / 4.0f || info.HorizontalDistance > interactionRange)
            {
                return false;
            }
            objectDirection = objectDirection / info.HorizontalDistance; // Normalize because we need a ray now rather than a vector.
            // The object direction is flat and unit length, so a factor of at least 0.5 keeps
            // objects within about 60 degrees of forward on either side.
            info.FacingFactor = Vector3.Dot(playerDirection, objectDirection);
            if (info.FacingFactor < 0.5f)
            {
                // Object is not in front of player.
                return false;
            }

            // Players height is measures by a ray sent from the top of their head (SyroZo_Height_Locator)
            // We need to check which one is above which: player or the interactable object
            info.VerticalDistance = Math.Abs ((playerPosition.Y + interactionHeight) - objectPosition.Y);
            // VerticalDistance is measured from the top of the head and only feeds the sort. The
            // checks below accept heights from 10% of body height below the origin to 10% above
            // the head, for example -0.18 to 1.98 for a height of 1.8.
            if (objectPosition.Y < playerPosition.Y - interactionHeight * 0.1f)
            {
                // Object is below player.
                return false;
            }

            if (objectPosition.Y > playerPosition.Y + interactionHeight * 1.1f)
            {
                // Object is above player.
                return false;
            }
 
            return true;
        }

        /// <summary>
        /// Orders candidates nearest first by the straight-line combination of horizontal and
        /// vertical distance; the facing factor plays no part.
        /// </summary>
        private class InRangeObjectComparer : IComparer<InteractionInfo>
        {
            #region IComparer<GameObject> Members

            public int Compare(InteractionInfo x, InteractionInfo y)
            {
                // The same object compares equal without computing any distances.
                if (x.InteractableObject == y.InteractableObject)
                {
                    return 0;
                }

                float xFactor = (float)Math.Sqrt(x.HorizontalDistance * x.HorizontalDistance + x.VerticalDistance * x.VerticalDistance);
                float yFactor = (float)Math.Sqrt(y.HorizontalDistance * y.HorizontalDistance + y.VerticalDistance * y.VerticalDistance);

                return xFactor.CompareTo(yFactor);            
            }

            #endregion
        }

        /// <summary>
        /// As a reference type, each list entry is filled in place when ValidateInteraction sets
        /// its Interactions.
        /// </summary>
        private class InteractionInfo
        {
            public GameObject InteractableObject;
            public float HorizontalDistance;
            public float FacingFactor;
            public float VerticalDistance;
            public Interactions Interactions;
        }

        private List<GameObject> GetAllInteractableObjects()
        {
            List<GameObject> allInteractables = new List<GameObject>();
            // Disabled items, disabled characters and the player are never candidates.
            foreach (Item item in gameStateManager.CurrentScene.Items)
            {
                if (item.ThisEnabled)
                {
                    allInteractables.Add(item);
                }
            }
            foreach (Character character in gameStateManager.CurrentScene.Characters)
            {
                if (character != gameStateManager.CurrentScene.Characters.PlayerCharacter && character.ThisEnabled)
                {
                    allInteractables.Add(character);
                }
            }
            return allInteractables;
        }

        private void ValidateInteraction(InteractionInfo info)
        {
            Character player = gameStateManager.CurrentScene.Characters.PlayerCharacter;

            if (info.InteractableObject is Item)
            {
                Item item = info.InteractableObject as Item;
                // A non-empty allow-list restricts the item to the listed character ids; an empty
                // list lets any character interact.
                if (item.ItemProperties.InteractionProperties.CharacterIdsCanInteractWithThisItem.Count > 0)
                {
                    if (!item.ItemProperties.InteractionProperties.CharacterIdsCanInteractWithThisItem.Contains(player.CharacterProperties.Id))
                    {
                        info.Interactions = Interactions.None;
                        return;
                    }
                }

                if (item.ItemProperties.InteractionProperties.ItemUsages.Count > 0)
                {
                    info.Interactions |= Interactions.UseObjectInWorld;
                }

                if (item.ItemProperties.InteractionProperties.CanBePickedUp)
                {
                    info.Interactions = Interactions.PickupObjectInWorld;
                }
            }
            else if (info.InteractableObject is Character)
            {
                Character character = info.InteractableObject as Character;

                // Talking is offered only if a talk event is registered for this character's id.
                if (gameStateManager.StoryManager.StoryEvents.TalkEvents.ContainsKey(character.CharacterProperties.Id))
                {
                    info.Interactions |= Interactions.TalkToCharacterInWorld;
                }

                // Giving needs a held Item whose recipient list includes this character.
                if (player.GameplayProperties.ObjectInHand != null && player.GameplayProperties.ObjectInHand is Item)
                {
                    Item objectInHand = (Item)player.GameplayProperties.ObjectInHand;
                    if (objectInHand.ItemProperties.InteractionProperties.CharacterIdsToBeGivenTo.Contains(character.CharacterProperties.Id))
                    {
                        info.Interactions |= Interactions.GiveObjectInHandToCharacter;
                    }
                }

                // Characters that can themselves be picked up also offer pickup.
                if (character is IPickableObject)
                {
                    info.Interactions |= Interactions.PickupObjectInWorld;
                }
            }
            else
            {
                throw new ApplicationException("Unexpected object type: " + info.InteractableObject.GetType());
            }
        }

        GameStateManager gameStateManager;
        GameObject interactableObject;
        Interactions validInteractions;
    }
}
