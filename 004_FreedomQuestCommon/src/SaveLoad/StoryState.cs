using System.Collections.Generic;
using System.Globalization;
using Tools.GameTypes.Story;
using Tools.GameTypes.Story.StoryActions;

namespace FreedomQuest.Common.SaveLoad
{
    /// <summary>
    /// Holds the story state - story actions to play, etc.
    /// </summary>
    public class StoryState
    {
        #region Constants

        /// <summary>
        /// Node name for the whole story state save data node.
        /// </summary>
        private const string StoryStateNodeName = "StoryState";

        /// <summary>
        /// Attribute name for the next story action id.
        /// </summary>
        private const string nextStoryActionIdName = "NextStoryActionId";

        /// <summary>
        /// Name for attribute for action type.
        /// </summary>
        private const string actionTypeName = "ActionType";

        /// <summary>
        /// Type name for dialog action.
        /// </summary>
        private const string dilaogTypeName = "Dialog";

        /// <summary>
        /// Type name for cut scene action.
        /// </summary>
        private const string cutsceneTypeName = "CutScene";

        /// <summary>
        /// Name for number of usages attribute.
        /// </summary>
        private const string dialogNumberOfUsagesName = "NumberOfUsages";

        #endregion

        #region Public Methods

        /// <summary>
        /// Clear all existing {@link StoryAction}s and replaces them with the ones defined in a story file.
        /// Usually called when a new game was started.
        /// </summary>
        /// <param name="storyFile"> story file to load actions from </param>
        public void RenewFromStoryFile(StoryFile storyFile)
        {
            // Only the live actions are cleared; defaults from an earlier story file stay unless
            // the new file has the same id.
            this.storyActions.Clear();
            foreach (StoryActionProperties action in storyFile.Actions)
            {
                // Separate clones are kept so the defaults stay untouched while play changes the
                // live actions.
                this.storyActions[action.Id] = action.Clone();
                this.defaultstoryActions[action.Id] = action.Clone();
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// All defined actions
        ///
        /// </summary>
        public IDictionary<string, StoryActionProperties> StoryActions
        {
            get { return this.storyActions; }
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Get the save data node.
        /// </summary>
        /// <returns>Save data node.</returns>
        public SaveDataNode GetSaveData()
        {
            SaveDataNode saveData = new SaveDataNode(StoryStateNodeName);

            foreach (var item in this.storyActions)
            {
                saveData.ChildNodes.Add(GetActionSaveData(item.Value));
            }

            return saveData;
        }

        #endregion

        #region Serialization

        /// <summary>
        /// Loads state from the interface.
        /// </summary>
        /// <param name="saveData">Saved data.</param>
        public void LoadFromSavedData(SaveDataNode saveData)
        {
            // Actions are reset to their defaults first, so any action missing from the save
            // returns to its initial state.
            RenewFromDefaultActions();

            foreach (SaveDataNode actionNode in saveData.ChildNodes)
            {
                StoryActionProperties action = this.LoadActionFromSaveData(actionNode);
                // The returned action is the instance already in the dictionary, updated in place,
                // so this assignment keeps the same object.
                this.storyActions[action.Id] = action;
            }
        }

        private void RenewFromDefaultActions()
        {
            foreach (var item in defaultstoryActions)
            {
                this.storyActions[item.Key] = item.Value.Clone();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns a save data for a single dialog
        /// </summary>
        /// <param name="storyAction">Save data.</param>
        /// <returns>Save data instance.</returns>
        private static SaveDataNode GetActionSaveData(StoryActionProperties storyAction)
        {
            SaveDataNode saveData = new SaveDataNode(storyAction.Id);

            if (storyAction is DialogProperties)
            {
                DialogProperties diaAction = storyAction as DialogProperties;

                saveData.Attributes[actionTypeName] = dilaogTypeName;
                // The invariant culture keeps the number format the same on every machine,
                // matching the parse on load.
                saveData.Attributes[dialogNumberOfUsagesName] = diaAction.NumberOfUsageTimes.ToString(CultureInfo.InvariantCulture);
            }
            else if (storyAction is CutSceneProperties)
            {
                saveData.Attributes[actionTypeName] = cutsceneTypeName;
            }
            else
            {
                // Only dialogs and cut scenes are supported; any other action type stops the whole
                // save.
                throw new System.ApplicationException("Unexpected story action type: " + storyAction.GetType());
            }

            return saveData;
        }

        /// <summary>
        /// Load a single action from save data.
        /// </summary>
        /// <param name="saveData">Save data to load the action from.</param>
        /// <returns> story action </returns>
        private StoryActionProperties LoadActionFromSaveData(SaveDataNode saveData)
        {
            string actionId = saveData.Name;

            switch (saveData.Attributes[actionTypeName])
            {
                case dilaogTypeName:
                {
                    // The id must already be present as a dialog from the defaults; an unknown id
                    // throws and a non-dialog gives null.
                    DialogProperties dialogAction = storyActions[actionId] as DialogProperties;
                    dialogAction.NumberOfUsageTimes = int.Parse(saveData.Attributes[dialogNumberOfUsagesName], CultureInfo.InvariantCulture);
                    return dialogAction;
                }
                case cutsceneTypeName:
                {
                    // Cut scenes keep no saved fields, so the default action is returned
                    // unchanged.
                    return storyActions[actionId];
                }
                default:
                    throw new System.ApplicationException("Unexpected action type name: " + saveData.Attributes[actionTypeName]);
            }
        }

        

        #endregion

        #region Private fields

        private Dictionary<string, StoryActionProperties> storyActions = new Dictionary<string, StoryActionProperties>();
        private Dictionary<string, StoryActionProperties> defaultstoryActions = new Dictionary<string, StoryActionProperties>();
 
        #endregion
    }
}
