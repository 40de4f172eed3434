namespace FreedomQuest.Common.Items
{
    using SyroZo.GraphicalUI;
    using FreedomQuest.Common.SaveLoad;

    /// <summary>
    /// Provides gameplay properties for a <see cref="Item"/>.
    /// </summary>
    public class ItemGameplayProperties
    {
        #region Constants

        private const string isACharacterBelongingName = "IsACharacterBelonging";        

        #endregion

        #region Fields

        private bool isACharacterBelonging;

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the item is a characer of the game (an object that
        /// has a characer in the game world which might move and makes sounds, ect..)
        /// or not (a player's bullet, enemy's bullet, etc..).
        /// </summary>
        public bool IsACharacterBelonging
        {
            get { return this.isACharacterBelonging; }
            set { this.isACharacterBelonging = value; }
        }

        /// <summary>
        /// Gets a save data node that contains gameplay properties.
        /// </summary>
        public virtual SaveDataNode GetSaveData()
        {
            // The node name is only a label; loading reads the attribute regardless of it.
            SaveDataNode saveData = new SaveDataNode("GamplayProperties");
            saveData.Attributes[isACharacterBelongingName] = this.isACharacterBelonging.ToString();
            return saveData;
        }

        /// <summary>
        /// Loads gameplay properties from the given data node.
        /// </summary>
        public virtual void LoadFromSavedData(SaveDataNode saveData)
        {
            // bool.Parse throws if the attribute is missing or not "True"/"False"; overrides that
            // add attributes should call this base method.
            this.isACharacterBelonging = bool.Parse(saveData.Attributes[isACharacterBelongingName]);
        }
    }
}
