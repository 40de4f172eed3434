#region Using directives
using System;
using System.Globalization;
#endregion

namespace FreedomQuest.Common.Entities
{
    /// <summary>
    /// Base class for an entity in the game.
    /// </summary>
    public abstract class GameEntity
    {
        public const string entityTypeAttributeName = "EntityType";
        private const string entityIdName = "EntityID";
        private const string enabledName = "Enabled";

        /// <summary>
        /// Starts false, so an entity counts as disabled until it is added to an enabled owner.
        /// </summary>
        private bool ownerEnabled;
        private bool thisEnabled = true;
        private int? entityId;

        /// <summary>
        /// Sets up the GameEntity's initial values.
        /// </summary>
        protected GameEntity() {}

        /// <summary>
        /// Updates run only while the entity is enabled, which requires both its own flag and its
        /// owner's.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (!Enabled)
                return;
            OnUpdate(elapsedTime);
        }

        public virtual Common.SaveLoad.SaveDataNode GetSaveData()
        {
            // "-1" stands for "no id" in the saved data, and loading turns it back into null.
            string saveId = "-1";
            if (entityId != null)
                saveId = entityId.Value.ToString(CultureInfo.InvariantCulture);

            // The node name contains the id, so every entity without an id gets the same name
            // "Entity-1".
            Common.SaveLoad.SaveDataNode node = new Common.SaveLoad.SaveDataNode("Entity" + saveId);
            node.Attributes[entityTypeAttributeName] = GetType().ToString();
            node.Attributes[entityIdName] = saveId;
            node.Attributes[enabledName] = thisEnabled.ToString();
            return node;
        }

        public virtual void LoadFromSavedData(Common.SaveLoad.SaveDataNode saveData)
        {
            // Expects the EntityID and Enabled attributes written by GetSaveData; parsing a
            // missing or malformed value throws. Setting thisEnabled directly here raises no
            // EnabledChanged.
            entityId = int.Parse(saveData.Attributes[entityIdName], CultureInfo.InvariantCulture);
            if (entityId == -1 && entityId != null)
                entityId = null;
            thisEnabled = bool.Parse(saveData.Attributes[enabledName]);
        }

        #region Public properties

        // Stores whether the owner is enabled. When the owner is disabled, this entity becomes disabled as well.
        internal bool OwnerEnabled
        {
            get { return ownerEnabled; }
            set
            {
                if (ownerEnabled == value)
                    return;
                ownerEnabled = value;
                OnEnabledChanged();
            }
        }

        /// <summary>
        /// Stores whether this object is enabled (in game play).
        /// </summary>
        public bool ThisEnabled
        {
            get { return thisEnabled; }
            set
            {
                if (thisEnabled == value)
                    return;
                thisEnabled = value;
                OnEnabledChanged();
            }
        }

        /// <summary>
        /// Stores whether this object is enabled in the game.
        /// Enabled = ownerEnabled && thisEnabled.
        /// </summary>
        public bool Enabled
        {
            get { return ownerEnabled && thisEnabled; }
        }

        public event EventHandler EnabledChanged;

        private void RaiseEnabledChanged()
        {
            if (EnabledChanged != null)
                EnabledChanged(this, EventArgs.Empty);
        }

        public int? EntityId
        {
            get { return entityId; }
            internal set { entityId = value; }
        }
        #endregion

        #region Virutal methods

        /// <summary>
        /// Called whenever the ownerEnabled or thisEnabled property is changed.
        /// </summary>
        protected void OnEnabledChanged()
        {
            // The entity keeps its id whether it is enabled or not.
            RaiseEnabledChanged();
        }

        /// <summary>
        /// Called whenever this instance should be updated during the game.
        /// </summary>
        protected virtual void OnUpdate(float elapsedTime)
        {
        }
        #endregion
    }
}
