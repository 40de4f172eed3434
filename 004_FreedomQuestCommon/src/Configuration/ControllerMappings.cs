using System;
using System.Collections.Generic;
using Microsoft.Win32;
using SyroZo.Utilities.Configuration;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Holds the mapped actions for a game document, derive from this to create your own input settings for your game.
    /// </summary>
    public abstract class ControllerMappings
    {
        List<MappedAction> mappedActions = new List<MappedAction>();

        /// <summary>
        /// Overridden by deriving classes to setup the default mapped actions
        /// </summary>
        protected abstract void FillDefaultMappings();

        /// <summary>
        /// FillDefaultMappings runs from the base constructor, before any field initializer or
        /// constructor body of a derived class has run, so overrides must not rely on their own
        /// instance state.
        /// </summary>
        protected ControllerMappings()
        {
            // Defaults are filled first so that Load only overwrites or adds actions; actions
            // missing from the file keep their default keys.
            FillDefaultMappings();
        }

        /// <summary>
        /// Converts the a game play action key into the related game input action.
        /// </summary>
        /// <exception cref="ApplicationException">When the action key has no related game input action</exception>
        public static GameInputActions ConveToInputAction(GameActionKey actionKey)
        {
            // Every action key must have a case here; a new GameActionKey value without a case
            // throws at runtime.
            switch (actionKey)
            {
                case GameActionKey.UnitUp: return GameInputActions.Up;
                case GameActionKey.UnitDown: return GameInputActions.Down;
                case GameActionKey.UnitLeft: return GameInputActions.Left;
                case GameActionKey.UnitRight: return GameInputActions.Right;
                case GameActionKey.Interaction: return GameInputActions.Interaction;
                case GameActionKey.PrimaryItemAction: return GameInputActions.PrimaryItemAction;
                case GameActionKey.SecondaryItemAction: return GameInputActions.SecondaryItemAction;
                case GameActionKey.BuddySwitch: return GameInputActions.BuddySwitch;
                case GameActionKey.Jump: return GameInputActions.Jump;
                case GameActionKey.Crouch: return GameInputActions.Crouch;
                case GameActionKey.Inventory: return GameInputActions.Inventory;
                case GameActionKey.Menu: return GameInputActions.Menu;
                case GameActionKey.Back: return GameInputActions.Back;
                default: throw new ApplicationException("Unexpected action key: " + actionKey);
            }
        }

        /// <summary>
        /// Saves the mappings to the ConfigFile
        /// </summary>
        public void Save(ConfigFile configFile)
        {
            // Creates the group on first save so that the AddSetting call below always finds it.
            if (configFile.SettingGroups.ContainsKey(SettingGroupName) == false)
                configFile.AddSettingsGroup(SettingGroupName);

            foreach (MappedAction action in MappedActions)
            {
                // Each setting is named after the action's enum name, which is the form
                // GetGameAction parses back on load.
                configFile.SettingGroups[SettingGroupName].AddSetting(action.Action.ToString(), action.PrimaryKeyName, action.SecondaryKeyName);
            }
        }

        /// <summary>
        /// Loads the mappings from the ConfigFile
        /// </summary>
        public void Load(ConfigFile configFile)
        {
            // With no saved group, the defaults from FillDefaultMappings stay unchanged.
            if (configFile.SettingGroups.ContainsKey(SettingGroupName) == false)
                return;

            foreach (Setting i in configFile.SettingGroups[SettingGroupName].Settings.Values)
            {
                // Settings whose names are not GameInputActions values, such as renamed or stale
                // entries, are skipped instead of failing the load.
                GameInputActions? gameAction = GetGameAction(i.Name);
                if (gameAction.HasValue == false)
                    continue;

                SetMappedAction(gameAction.Value, i.GetValueAsStringArray());
            }
        }

        /// <summary>
        /// Called by Load to retrieve the related GameInputAction from a setting name
        /// </summary>
        GameInputActions? GetGameAction(string settingName)
        {
            try
            {
                // Parsing ignores case, so "jump" and "Jump" both map to the same action.
                return (GameInputActions)Enum.Parse(typeof(GameInputActions), settingName, true);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Called by load for each action to map.  If the passed GameInputAction is not alreayd mapped then a mapping is created.
        /// Otherwise the existing mapping takes the values passed.
        /// </summary>
        void SetMappedAction(GameInputActions gameAction, string[] keyNames)
        {
            // A setting with no primary key is ignored, so the existing or default mapping for
            // that action survives.
            if (keyNames.Length == 0 || string.IsNullOrEmpty(keyNames[0]))
                return;

            MappedAction existingMapping = GetMappingsForAction(gameAction);
            if (existingMapping == null)
            {
                existingMapping = new MappedAction();
                existingMapping.Action = gameAction;
                mappedActions.Add(existingMapping);
            }

            existingMapping.PrimaryKeyName = keyNames[0];

            // A missing or empty second value clears any earlier secondary key rather than keeping
            // it.
            if (keyNames.Length > 1 && string.IsNullOrEmpty(keyNames[1]) == false)
            {
                existingMapping.SecondaryKeyName = keyNames[1];
            }
            else
            {
                existingMapping.SecondaryKeyName = null;
            }
        }

        public MappedAction GetMappingsForAction(GameInputActions gameAction)
        {
            foreach (MappedAction i in mappedActions)
            {
                if (i.Action == gameAction)
                    return i;
            }
            return null;
        }

        protected void AddMapping(GameInputActions action, string primaryKeyName, string secondaryKeyName)
        {
            // Only one mapping per action is allowed; GetMappingsForAction returns the first
            // match, so duplicates would be unreachable.
            if (GetMappingsForAction(action) != null)
                throw new ApplicationException("There is already a mapping for the action: " + action);
            MappedAction mapping = new MappedAction(action, primaryKeyName, secondaryKeyName);
            this.MappedActions.Add(mapping);
        }
        
        public List<MappedAction> MappedActions
        {
            get { return mappedActions; }
            // Replacing the list bypasses the one-mapping-per-action check done by AddMapping.
            set { mappedActions = value; }
        }

        /// <summary>
        /// Names the group in the settings file; each derived mapping type needs its own name so
        /// their groups do not overwrite each other.
        /// </summary>
        protected abstract string SettingGroupName { get; }
    }

    public class PCGamePadMappings : ControllerMappings
    {
        protected override void FillDefaultMappings()
        {
            // currently there are no input mappings for game pads
        }
        /// <summary>
        /// With no defaults, game pad mappings come only from what Load finds in the settings file.
        /// </summary>
        protected override string SettingGroupName
        {
            get { return "PCGamePadMappings"; }
        }
    }
}
