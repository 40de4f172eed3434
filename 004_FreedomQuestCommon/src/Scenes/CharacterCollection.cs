/*
 * Tracks the scene's characters, a cached list of the playable ones and a single player character.
 * The add and remove handlers keep both in step as characters enter or leave. Update rebuilds the
 * playable list each frame from the flags and moves the player role to the first playable
 * character when the current one stops being playable. A second, smaller collection looks up
 * character behaviour nodes by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Control;
using SyroZo.Utilities.Core;
using SyroZo.Utilities;
using Tools.GameTypes.GameScenes.AI;

namespace FreedomQuest.Common.Scenes
{
    public class CharacterCollection : SceneEntityCollection<Character>
    {
        #region Fields

        /// <summary>
        /// Either null or, after Update, a member of playableCharacters; it is set through the
        /// PlayerCharacter property or by the add handler.
        /// </summary>
        private Character playerCharacter;

        private List<Character> playableCharacters = new List<Character>();
        #endregion

        #region Construction and Initialization

        internal CharacterCollection(Scene owner)
            : base(owner)
        {
            this.ItemAdded += new EventHandler<ItemEventArgs<Character>>(OnItemAdded);
            this.ItemRemoved += new EventHandler<ItemEventArgs<Character>>(OnItemRemoved);
        }
        #endregion

        #region Character Updating Methods

        public void Update(float elapsedTime)
        {
            // Rebuilt from scratch so flags changed since the last frame take effect; the order
            // follows the underlying list.
            playableCharacters.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                Character character = list[i];
                if (character.GameplayProperties.IsPlayable)
                    playableCharacters.Add(character);
            }
            // Example: with characters A, B and C and B as player, if B stops being playable it
            // drops out of the list and the player becomes A, the first playable one; if no
            // character is playable, the player becomes null.
            if (this.playerCharacter != null && !playableCharacters.Contains(this.playerCharacter))
            {
                if (this.playableCharacters.Count == 0)
                {
                    this.playerCharacter = null;
                    return;
                }
                this.playerCharacter = playableCharacters[0];
            }
        }
        #endregion

        #region Custom Indexers

        /// <summary>
        /// Indexer based on the character's id.
        /// </summary>
        /// <param name="id">The character's id.</param>
        /// <returns>The character whose id ==  id. null if no such a character exists.</returns>
        public Character this[string id]
        {
            get
            {
                for (int i = 0; i < list.Count; i++)
				{
                    Character character = list[i];
                    // Case-insensitive match, so "Hero" finds a character with id "hero"; a linear
                    // scan in which the first match wins.
                    if (string.Compare(character.CharacterProperties.Id, id, true) == 0)
                        return character;
				}
                return null;
            }
        }
        #endregion

        #region Custom Properties

        /// <summary>
        /// Gets or sets, a reference to the playable character whose input manager
        /// is controlled by player.
        /// </summary>
        public Character PlayerCharacter
        {
            get
            {
                return playerCharacter;
            }
            set
            {
                // Null is accepted and clears the player. Any other value must be playable and in
                // this collection, or ArgumentException is thrown and the current player is kept.
                if (value == null)
                {
                    this.playerCharacter = value;
                    return;
                }
                if (value != null && !value.GameplayProperties.IsPlayable)
                {
                    throw new System.ArgumentException("The player character should be a playable character.");
                }
                if (!this.Contains(value))
                {
                    throw new System.ArgumentException("The player character should be in this scene.");
                }
                this.playerCharacter = value;
            }
        }

        /// <summary>
        /// Gets a (read-only) list of scene's playable characters.
        /// </summary>
        public IList<Character> PlayableCharacters
        {
            // A read-only wrapper over the live list, so callers see later rebuilds but cannot
            // modify it.
            get { return this.playableCharacters.AsReadOnly(); }
        }

        public Character NextSwitchableCharacter
        {
            get{return null;}
        }
        #endregion

        #region Event Handlers

        private void OnItemAdded(object sender, ItemEventArgs<Character> e)
        {
            if (e.Item.GameplayProperties.IsPlayable)
                playableCharacters.Add(e.Item);
            // Only the first character added with the player flag keeps it; later ones have the
            // flag cleared, so at most one character stays flagged.
            if (e.Item.GameplayProperties.IsPlayerCharacter)
            {
                if(playerCharacter == null)
                  playerCharacter = e.Item;
                else
                {
                    e.Item.GameplayProperties.IsPlayerCharacter = false;
                }
            }
            // If no flagged character has arrived yet, the first playable character added becomes
            // the player; a flagged character added after that loses its flag.
            if (e.Item.GameplayProperties.IsPlayable && playerCharacter == null)
                playerCharacter = e.Item;
        }

        private void OnItemRemoved(object sender, ItemEventArgs<Character> e)
        {
            if (e.Item.GameplayProperties.IsPlayable)
                playableCharacters.Remove(e.Item);
            // Clears the player without choosing a replacement, and the next Update does not
            // choose one either, because it only reassigns a player that is non-null.
            if (e.Item == playerCharacter)
                playerCharacter = null;
        }
        #endregion
    }

    public class CharacterBehaviorCollection : ItemCollection<CharacterBehaviorNode>
    {
        #region Custom Indexer

        public CharacterBehaviorNode this[string name]
        {
            get
            {
                foreach (CharacterBehaviorNode characterBehavior in this)
                {
                    // Exact, case-sensitive name match, unlike the character id indexer; returns
                    // null when nothing matches.
                    if (characterBehavior.Name == name) return characterBehavior;
                }
                return null;
            }
        }

        #endregion
    }
}
