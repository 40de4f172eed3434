/*
 * Holds a character's runtime gameplay state: whether it is playable, its health and maximum
 * health, its inventory and the object in its hand. It is built either from tool-side character
 * data, whose item ids become objects through the entity factory, or from a save node. GetSaveData
 * writes the node layout that LoadFromSavedData reads back. The player-character flag lives only
 * in memory and is never saved or loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FreedomQuest.Common;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Services;
using Tools.GameTypes.GameObjects.Characters;

namespace FreedomQuest.Common.Characters
{
    public class CharacterGameplayProperties
    {
        #region Constants

        /// <summary>
        /// These names must match between GetSaveData and LoadFromSavedData, which write and read
        /// the same attributes and child nodes.
        /// </summary>
        private const String gameplayPropertiesName = "GameplayProperties";
        private const String HealthName = "Health";
        private const String MaxHealthName = "MaxHealth";
        private const String IsPlayableName = "IsPlayable";
        private const String ObjectsInInventoryName = "ObjectsInInventory";
        private const String ObjectInHandName = "ObjectInHand";

        #endregion

        #region Attributes

        private Boolean isPlayable;
        private Boolean isPlayerCharacter;
        private GameObject objectInHand;
        private int health;
        private int maxHealth;
        private List<GameObject> objectsInInventory = new List<GameObject>();

        #endregion

        #region Constructors

        /// <summary>
        /// Health starts full, since both health and maximum come from the same HealthPoints value;
        /// the object in hand starts null.
        /// </summary>
        public CharacterGameplayProperties(Tools.GameTypes.GameObjects.Characters.CharacterGameplayProperties gameplyProperties, GameServices gameServices)
        {
            this.isPlayable = gameplyProperties.IsPlayable;

            foreach (String itemId in gameplyProperties.ItemsInInventory)
            {
                // Each listed id becomes a new item through the entity factory, in list order;
                // duplicate ids give separate objects.
                this.objectsInInventory.Add((GameObject)gameServices.GameEntityFactory.CreateItem(itemId));
            }

            this.maxHealth = gameplyProperties.HealthPoints;
            this.health = gameplyProperties.HealthPoints;
        }

        public CharacterGameplayProperties(SaveDataNode saveData, GameServices gameServices)
        {
            this.LoadFromSavedData(saveData, gameServices);
        }

        #endregion

        #region Save&Load

        public SaveDataNode GetSaveData()
        {
            SaveDataNode toReturn = new SaveDataNode(CharacterGameplayProperties.gameplayPropertiesName);
            // Invariant culture keeps the text parseable by LoadFromSavedData whatever the
            // machine's locale.
            toReturn.Attributes[CharacterGameplayProperties.HealthName] = this.health.ToString(CultureInfo.InvariantCulture);
            toReturn.Attributes[CharacterGameplayProperties.MaxHealthName] = this.maxHealth.ToString(CultureInfo.InvariantCulture);
            // Boolean.ToString yields True or False, which Boolean.Parse reads back.
            toReturn.Attributes[CharacterGameplayProperties.IsPlayableName] = this.isPlayable.ToString();

            // The inventory node is written even when empty, so loading can look it up by name
            // without checking for it.
            SaveDataNode objectsInInventory = toReturn.AddChildNode(CharacterGameplayProperties.ObjectsInInventoryName);
            foreach (GameObject item in this.objectsInInventory)
            {
                objectsInInventory.ChildNodes.Add(item.GetSaveData());
            }

            // This node is likewise always present: zero children means nothing in hand, and one
            // child is the held object.
            SaveDataNode objectInHand = toReturn.AddChildNode(CharacterGameplayProperties.ObjectInHandName);
            if (this.objectInHand != null)
                objectInHand.ChildNodes.Add(this.objectInHand.GetSaveData());

            return toReturn;
        }

        private void LoadFromSavedData(SaveDataNode saveData, GameServices gameServices)
        {
            // A missing or malformed attribute makes parsing throw rather than fall back to a
            // default.
            this.health = int.Parse( saveData.Attributes[CharacterGameplayProperties.HealthName], CultureInfo.InvariantCulture);
            this.maxHealth = int.Parse( saveData.Attributes[CharacterGameplayProperties.MaxHealthName], CultureInfo.InvariantCulture);
            this.isPlayable = Boolean.Parse(saveData.Attributes[CharacterGameplayProperties.IsPlayableName]);

            SaveDataNode objectsInInventory = saveData.ChildNodes[CharacterGameplayProperties.ObjectsInInventoryName];
            foreach (SaveDataNode item in objectsInInventory.ChildNodes)
            {
                // Objects are recreated in saved order and appended to the list, which starts
                // empty for an object built from save data.
                this.objectsInInventory.Add(this.CreateObjectFromSaveData(item, gameServices));
            }


            SaveDataNode objectInHand = saveData.ChildNodes[CharacterGameplayProperties.ObjectInHandName];
            if (objectInHand.ChildNodes.Count > 0)
            {
                // Only the first child is read.
                SaveDataNode objectInHandSaveData = objectInHand.ChildNodes[0];
                this.objectInHand = this.CreateObjectFromSaveData(objectInHandSaveData, gameServices);
            }


        }

        /// <summary>
        /// The node's name is the entity id, and its EntityType attribute chooses between a
        /// character and an item. The new object then restores its own state from the node; any
        /// other type throws.
        /// </summary>
        private GameObject CreateObjectFromSaveData(SaveDataNode objectSaveData, GameServices gameServices)
        {
            String id = objectSaveData.Name;
            String entityType = objectSaveData.Attributes["EntityType"];
            switch (entityType)
            {
                case "Character":
                    Character itemCharacter = gameServices.GameEntityFactory.CreateCharacter(id);
                    itemCharacter.LoadFromSavedData(objectSaveData);
                    return itemCharacter;

                case "Item":
                    Item item = gameServices.GameEntityFactory.CreateItem(id);
                    item.LoadFromSavedData(objectSaveData);
                    return item;

                default: throw new ApplicationException("Unexpected obejct type: " + entityType);
            }
        }
        #endregion

        #region Properties

        public Boolean IsPlayable
        {
            get { return this.isPlayable; }
            set { this.isPlayable = value; }
        }

        public Boolean IsPlayerCharacter { get { return this.isPlayerCharacter; } set { this.isPlayerCharacter = value; } }

        public List<GameObject> ObjectsInInventory
        {
            get { return this.objectsInInventory; }
        }

        public GameObject ObjectInHand
        {
            get { return this.objectInHand; }
            set { this.objectInHand = value; }
        }

        public int Health
        {
            get { return this.health; }
            set { this.health = value; }
        }

        public int MaxHealth
        {
            get { return this.maxHealth; }
            set { this.maxHealth = value; }
        }

        public Boolean IsDead
        {
            // True only when health is exactly 0.
            get { return this.health == 0; }
        }

        #endregion

    }
}
