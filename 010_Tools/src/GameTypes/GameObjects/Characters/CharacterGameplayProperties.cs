using System.Collections.Generic;

namespace Tools.GameTypes.GameObjects.Characters
{
    /// <summary>
    /// The gameplay values a character starts with, as defined in its content.
    /// </summary>
    public class CharacterGameplayProperties
    {
        private int healthPoints = 100;
        private List<string> itemsInInventory = new List<string>();

        /// <summary>
        /// Gets or sets the full health of the character.
        /// </summary>
        public int HealthPoints
        {
            get { return this.healthPoints; }
            set { this.healthPoints = value; }
        }

        /// <summary>
        /// Gets or sets whether the player can control the character.
        /// </summary>
        public bool IsPlayable { get; set; }

        /// <summary>
        /// Gets the ids of the items the character carries from the start.
        /// </summary>
        public List<string> ItemsInInventory
        {
            get { return this.itemsInInventory; }
            set { this.itemsInInventory = value; }
        }

        /// <summary>
        /// Gets or sets how far the character hears.
        /// </summary>
        public float MaxHearingRange { get; set; }

        /// <summary>
        /// Gets or sets how far the character sees.
        /// </summary>
        public float MaxViewingRange { get; set; }

        /// <summary>
        /// Gets or sets the field of view of the character, in radians.
        /// </summary>
        public float FieldOfView { get; set; }

        /// <summary>
        /// Gets or sets how many objects the inventory holds; 0 means the character has none.
        /// </summary>
        public int MaxInventorySize { get; set; }
    }
}
