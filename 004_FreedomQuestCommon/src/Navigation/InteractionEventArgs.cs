namespace FreedomQuest.Common.Navigation
{
    using System;
    using FreedomQuest.Common.Characters;
    using FreedomQuest.Common.Entities;

    /// <summary>
    /// Describes an event in which the player character has performed an interaction on the information-enhanced objects in the scene.
    /// </summary>
    public class InteractionEventArgs : EventArgs
    {
        /// <summary>
        /// The character of the player.
        /// </summary>
        private Character playerCharacter;

        /// <summary>
        /// The object in hand of the player character.
        /// </summary>
        /// <remarks>
        /// This can be <c>null</c> if the player had no object in hand or used its bare 
        /// hands to interact with the information-enhanced object.
        /// </remarks>
        private GameObject objectInHand;

        /// <summary>
        /// The object that the player character is interacting with.
        /// </summary>
        private GameObject interactableObject;

        /// <summary>
        /// The type of the interaction being made.
        /// </summary>
        private Interactions interaction;

        /// <summary>
        /// Initializes a new instance of the <see cref="InteractionEventArgs"/> class.
        /// </summary>
        /// <param name="playerCharacter">
        /// The character of the player.
        /// </param>
        /// <param name="objectInHand">
        /// The object in hand of the player character.
        /// </param>
        /// <param name="interactableObject">
        /// The object that is being interacted with.
        /// </param>
        /// <param name="interaction">
        /// The type of the interaction that is being made.
        /// </param>
        public InteractionEventArgs(Character playerCharacter, GameObject objectInHand, GameObject interactableObject, Interactions interaction)
        {
            // These values are stored once and exposed read-only. objectInHand may be null for a
            // bare-hand interaction.
            this.playerCharacter = playerCharacter;
            this.objectInHand = objectInHand;
            this.interactableObject = interactableObject;
            this.interaction = interaction;
        }

        /// <summary>
        /// Gets the character of the player.
        /// </summary>
        /// <value>
        /// The character of the player.
        /// </value>
        public Character PlayerCharacter
        {
            get { return playerCharacter; }
        }

        /// <summary>
        /// Gets the object in hand of the player character.
        /// </summary>
        /// <remarks>
        /// This can be <c>null</c> if the player had no object in hand or used its bare 
        /// hands to interact with the information-enhanced object.
        /// </remarks>
        /// <value>
        /// The game object in hand of the player character.
        /// </value>
        public GameObject ObjectInHand
        {
            get { return objectInHand; }
        }

        /// <summary>
        /// Gets the interactable object.
        /// </summary>
        /// <value>
        /// The information-enhanced object.
        /// </value>
        public GameObject InteractableObject
        {
            get { return interactableObject; }
        }

        /// <summary>
        /// Gets the type of the interaction being made.
        /// </summary>
        /// <value>
        /// The type of the interaction that has been made.
        /// </value>
        public Interactions Interaction
        {
            get { return interaction; }
        }
    }
}
