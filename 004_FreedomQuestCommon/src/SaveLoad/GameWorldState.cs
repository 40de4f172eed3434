/*
 * Holds the saveable world state: scene states keyed by id and a single story state. Reset clears
 * the scenes and rebuilds the story from the story file supplied by the entity factory. The
 * constructor and LoadFromSaveData both call Reset first, so a load always starts from a fresh
 * story and no scenes. GetSaveData writes a root node with a scenes child holding one node per
 * scene, plus a story child. LoadFromSaveData reads those same two children back by name.
 */
using System.Collections.Generic;
using System.Linq;
using FreedomQuest.Common.Scenes;
using SyroZo.SceneManagement;
using SyroZo.ContentObjects;

namespace FreedomQuest.Common.SaveLoad
{
    public class GameWorldState
    {
        private const string GameWorldStateNodeName = "GameWorldState";
        private const string ScenesStateNodeName = "ScenesState";
        private const string StoryStateNodeName = "StoryState";

        private Services.GameServices gameServices;

        /// <summary>
        /// Keyed by each scene's own Id when loading, so one entry per scene id.
        /// </summary>
        private Dictionary<string, SceneState> scenesState = new Dictionary<string, SceneState>();
        private StoryState storyState = new StoryState();

        public GameWorldState(Services.GameServices gameServices)
        {
            this.gameServices = gameServices;
            Reset();
        }

        public void Reset()
        {
            scenesState.Clear();
            storyState.RenewFromStoryFile(gameServices.GameEntityFactory.LoadStory());
        }

        public IDictionary<string, SceneState> ScenesState
        {
            get { return scenesState; }
        }

        public StoryState StoryState
        {
            get { return storyState; }
        }

        #region Save to and Load from Save Data

        #region Saving

        public SaveDataNode GetSaveData()
        {
            SaveDataNode gwsNode = new SaveDataNode(GameWorldStateNodeName);

            SaveDataNode scenesStateNode = gwsNode.AddChildNode(ScenesStateNodeName);
            
            foreach (KeyValuePair<string, SceneState> scenesStatePair in scenesState)
            {
                scenesStateNode.ChildNodes.Add(scenesStatePair.Value.GetSaveData());
            }

            {
                SaveDataNode node = storyState.GetSaveData();
                // The node is renamed to the name LoadFromSaveData looks up, whatever name the
                // story state gave it.
                node.Name = StoryStateNodeName;
                gwsNode.ChildNodes.Add(node);
            }

            return gwsNode;
        }

        #endregion

        #region Loading

        public void LoadFromSaveData(SaveDataNode saveData)
        {
            // Clearing first means scenes left over from before the load do not survive alongside
            // the loaded ones.
            Reset();

            // The save data must contain the scenes child. Each scene is rebuilt by the factory
            // and stored under its Id, so a later node with the same id replaces an earlier one.
            foreach (SaveDataNode sceneStateNode in saveData.ChildNodes[ScenesStateNodeName].ChildNodes)
            {
                SceneState sceneState = gameServices.GameEntityFactory.CreateSceneState(sceneStateNode);
                scenesState[sceneState.Id] = sceneState;
            }

            SaveDataNode storyStateNode = saveData.ChildNodes[StoryStateNodeName];
            // The story node is looked up by the same name GetSaveData assigned to it.
            storyState.LoadFromSavedData(storyStateNode);
        }

        #endregion

        #endregion
    }
}
