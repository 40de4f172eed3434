using FreedomQuest.Common.SaveLoad;
using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;
using Tools.GameTypes.Story;

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// Holds the scene states that is kept when a scene is deactivated. This
    /// instance points to the list of objects of the associated scene so the players
    /// may change it in any way they like.
    /// </summary>
    public class SceneState
    {
        #region Private consts

        /// <summary>
        /// These names are the node and attribute keys in the save tree; renaming any of them makes
        /// older save files unreadable.
        /// </summary>
        private const string generalPropertiesNodeName = "GeneralProperties";
        private const string sceneObjectsRootNodeName = "SceneObjectsRootNode";
        private const string itemsRootNodeName = "Items";
        private const string charactersRootNodeName = "Characters";
        private const string constraintsRootNodeName = "Constraints";
        private const string cameraBookmarksRootNodeName = "CameraBookmarks";
        private const string entriesRootNodeName = "Entries";
        private const string locatorsRootNodeName = "Locators";
        private const string lastCutSceneAnimationPlayedName = "LastCutSceneAnimationPlayed";
        private const string variablesNodeName = "Variables";
        /// <summary>
        /// The misspelled value is what existing save files contain, so correcting it would stop
        /// their additional data from loading.
        /// </summary>
        private const string additionalDataNodeName = "AdditioanlData";

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the SceneState instance.
        /// </summary>
        public SceneState(Scene scene)
        {
            // The live scene's Id becomes the root node name, and LoadFromSavedData reads it back
            // from that name.
            this.id = scene.Id;

            // General properties and the last cut scene are taken by reference, not serialized
            // here, so later changes to the scene show up in this state.
            this.generalProperties = scene.GeneralProperties;
            this.lastCutSceneAnimationPlayed = scene.LastCutSceneAnimationPlayed;

            // State the scene objects.
            foreach (SceneGameObject sceneObject in scene.SceneGameObjects)
                this.sceneGameObjectsState.Add(sceneObject.GetSaveData());

            // Save the items.
            foreach (Item item in scene.Items)
            {
                // Items are the only kind whose save data may be null; those items are left out of
                // the state.
                SaveDataNode saveData = item.GetSaveData();
                if (saveData != null)
                    this.itemsState.Add(saveData);
            }

            // Save the characters.
            foreach (Character character in scene.Characters)
                this.charactersState.Add(character.GetSaveData());

            // Save the constraints.
            foreach (PhysicalConstraint constraint in scene.Constraints)
                this.constraintsState.Add(constraint.GetSaveData());

            // Save the entries.
            foreach (SceneEntry entry in scene.Entries)
                this.entriesState.Add(entry.GetSaveData());

            // Save the locators.
            foreach (Locator locator in scene.Locators)
                this.locatorsState.Add(locator.GetSaveData());

            // Save the camera bookmarks.
            foreach (CameraBookmark bookmark in scene.CameraBookmarks)
                this.cameraBookmarksState.Add(bookmark.GetSaveData());

            // Variables are cloned so later changes in the live scene do not alter this stored
            // state.
            this.variables = scene.Variables.Clone();

        }

        /// <summary>
        /// Creates a new instnce of the SceneState class.
        /// </summary>
        /// <param name="saveData">Save data to create the new instance from.</param>
        public SceneState(SaveDataNode saveData)
        {
            // All fields come from the save tree; a missing node makes loading fail instead of
            // falling back to defaults.
            this.LoadFromSavedData(saveData);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the scene identifier.
        /// </summary>
        public string Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// Gets the scene's variables.
        /// </summary>
        public VariableCollection Variables
        {
            get { return this.variables; }
        }

        /// <summary>
        /// Gets the last cut scene animation played.
        /// </summary>
        public string LastCutSceneAnimationPlayed
        {
            get { return this.lastCutSceneAnimationPlayed; }
        }

        /// <summary>
        /// Gets the scene's general properties instance.
        /// </summary>
        public SceneProperties GeneralProperties
        {
            get { return this.generalProperties; }
        }

        /// <summary>
        /// Gets the objects state list.
        /// </summary>
        public List<SaveDataNode> SceneGameObjectsState
        {
            get { return this.sceneGameObjectsState; }
        }

        /// <summary>
        /// Gets the items state list.
        /// </summary>
        public List<SaveDataNode> ItemsState
        {
            get { return this.itemsState; }
        }

        /// <summary>
        /// Gets the Characters state list.
        /// </summary>
        public List<SaveDataNode> CharactersState
        {
            get { return this.charactersState; }
        }

        /// <summary>
        /// Gets the constraints state list.
        /// </summary>
        public List<SaveDataNode> ConstraintsState
        {
            get { return this.constraintsState; }
        }

        /// <summary>
        /// Gets the entries state list.
        /// </summary>
        public List<SaveDataNode> EntriesState
        {
            get { return this.entriesState; }
        }

        /// <summary>
        /// Gets the locators state list.
        /// </summary>
        public List<SaveDataNode> LocatorsState
        {
            get { return this.locatorsState; }
        }

        /// <summary>
        /// Gets the camera bookmarks state list.
        /// </summary>
        public List<SaveDataNode> CameraBookmarksState
        {
            get { return this.cameraBookmarksState; }
        }

        /// <summary>
        /// Gets the additional stored save data collection, meant to be 
        /// used by external games actions for permanent storage.
        /// </summary>
        public Dictionary<string, SaveDataNode> AdditionalData
        {
            // Entries are written under their dictionary values and keyed by node name on load, so
            // each value's Name should match its key.
            get { return this.additionalData; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the serialized instance of the current instance.
        /// </summary>
        public virtual SaveDataNode GetSaveData()
        {
            // The save tree's layout must match what LoadFromSavedData reads, node for node.
            SaveDataNode saveData = new SaveDataNode(this.id);

            saveData.Attributes[lastCutSceneAnimationPlayedName] = this.lastCutSceneAnimationPlayed;
            SaveDataNode savedGeneralProperties = this.generalProperties.GetSaveData();
            // The properties node is renamed so the loader can find it by this fixed key.
            savedGeneralProperties.Name = generalPropertiesNodeName;
            saveData.ChildNodes.Add(savedGeneralProperties);

            // Each kind gets its own root node, written even when empty, because the loader
            // indexes every root without a null check.
            SaveDataNode sceneObjectsRootNode = saveData.AddChildNode(sceneObjectsRootNodeName);
            foreach (SaveDataNode objectSaveData in this.sceneGameObjectsState)
                sceneObjectsRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode itemsRootNode = saveData.AddChildNode(itemsRootNodeName);
            foreach (SaveDataNode objectSaveData in this.itemsState)
                itemsRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode charactersRootNode = saveData.AddChildNode(charactersRootNodeName);
            foreach (SaveDataNode objectSaveData in this.charactersState)
                charactersRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode constraintsRootNode = saveData.AddChildNode(constraintsRootNodeName);
            foreach (SaveDataNode objectSaveData in this.constraintsState)
                constraintsRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode entriesRootNode = saveData.AddChildNode(entriesRootNodeName);
            foreach (SaveDataNode objectSaveData in this.entriesState)
                entriesRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode locatorsRootNode = saveData.AddChildNode(locatorsRootNodeName);
            foreach (SaveDataNode objectSaveData in this.locatorsState)
                locatorsRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode cameraBookmarksRootNode = saveData.AddChildNode(cameraBookmarksRootNodeName);
            foreach (SaveDataNode objectSaveData in this.cameraBookmarksState)
                cameraBookmarksRootNode.ChildNodes.Add(objectSaveData);

            SaveDataNode variablesSaveData = this.variables.GetSaveData();
            // Renamed for the same reason as the general properties node.
            variablesSaveData.Name = variablesNodeName;
            saveData.ChildNodes.Add(variablesSaveData);


            SaveDataNode additionalDataRootNode = saveData.AddChildNode(additionalDataNodeName);
            foreach (var data in this.additionalData)
            {
                additionalDataRootNode.ChildNodes.Add(data.Value);
            }
            
            return saveData;            
        }

        /// <summary>
        /// Loads the states from a save data instance.
        /// </summary>
        public virtual void LoadFromSavedData(SaveDataNode saveData)
        {
            // The root node name is the scene id, as written by GetSaveData.
            this.id = saveData.Name;
            this.lastCutSceneAnimationPlayed = saveData.Attributes[lastCutSceneAnimationPlayedName];

            SaveDataNode generalPropertiesNode = saveData.ChildNodes[generalPropertiesNodeName];
            this.generalProperties = new SceneProperties(generalPropertiesNode);

            SaveDataNode sceneObjectsRootNode = saveData.ChildNodes[sceneObjectsRootNodeName];
            // Copied into new lists so later edits to these lists do not change the save tree's
            // child collections.
            this.sceneGameObjectsState = new List<SaveDataNode>(sceneObjectsRootNode.ChildNodes);

            SaveDataNode itemsRootNode = saveData.ChildNodes[itemsRootNodeName];
            this.itemsState = new List<SaveDataNode>(itemsRootNode.ChildNodes);

            SaveDataNode charactersRootNode = saveData.ChildNodes[charactersRootNodeName];
            this.charactersState = new List<SaveDataNode>(charactersRootNode.ChildNodes);

            SaveDataNode constraintsRootNode = saveData.ChildNodes[constraintsRootNodeName];
            this.constraintsState = new List<SaveDataNode>(constraintsRootNode.ChildNodes);

            SaveDataNode entriesRootNode = saveData.ChildNodes[entriesRootNodeName];
            this.entriesState = new List<SaveDataNode>(entriesRootNode.ChildNodes);

            SaveDataNode locatorsRootNode = saveData.ChildNodes[locatorsRootNodeName];
            this.locatorsState = new List<SaveDataNode>(locatorsRootNode.ChildNodes);

            SaveDataNode cameraBookmarksRootNode = saveData.ChildNodes[cameraBookmarksRootNodeName];
            this.cameraBookmarksState = new List<SaveDataNode>(cameraBookmarksRootNode.ChildNodes);

            SaveDataNode variablesSaveData = saveData.ChildNodes[variablesNodeName];
            this.variables = VariableCollection.LoadFromSaveData(variablesSaveData);

            SaveDataNode additionalDataRootNode = saveData.ChildNodes[additionalDataNodeName];
            // Saved entries are added on top of whatever additionalData already holds; a repeated
            // name keeps the last node.
            foreach (SaveDataNode additionalDataNode in additionalDataRootNode.ChildNodes)
                this.additionalData[additionalDataNode.Name] = additionalDataNode;        
        }

        #endregion


        #region Private fields

        // Scene identifier
        private string id;

        // The scene's variables.
        private VariableCollection variables;

        // Last cut scene animation played.
        private string lastCutSceneAnimationPlayed;

        // Generale scene properties.
        private SceneProperties generalProperties;

        // A list of the associated scene objects states (besides entities).
        private List<SaveDataNode> sceneGameObjectsState = new List<SaveDataNode>();

        // A list of the associated items states.
        private List<SaveDataNode> itemsState = new List<SaveDataNode>();

        // A list of the associated characters states.
        private List<SaveDataNode> charactersState = new List<SaveDataNode>();

        // A list of the associated constraints states.
        private List<SaveDataNode> constraintsState = new List<SaveDataNode>();

        // A list of the associated scene entries states.
        private List<SaveDataNode> entriesState = new List<SaveDataNode>();

        // A list of the associated scene locators states.
        private List<SaveDataNode> locatorsState = new List<SaveDataNode>();

        // A list of the associated scene camera bookmarks states.
        private List<SaveDataNode> cameraBookmarksState = new List<SaveDataNode>();

        // Additional stored data as part of the state. Can be used permanently
        // by content designers (for instance, through Script game actions)
        private Dictionary<string,SaveDataNode> additionalData = new Dictionary<string,SaveDataNode>();
        #endregion
    }
}
