using System.Collections.Generic;
using System.Xml.Serialization;
using SyroZo.Utilities.ContentManagement;
using Tools.GameTypes.GameScenes.AI;
using Tools.GameTypes.GameScenes.Nodes;

namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// The definition of a scene: what it holds at its first visit, and its look and music.
    /// </summary>
    public class GameSceneData
    {
        /// <summary>
        /// Gets the locators and game objects of the scene.
        /// </summary>
        [XmlArrayItem(typeof(LocatorNode)), XmlArrayItem(typeof(GameObjectNodeData))]
        public List<BaseNode> Nodes { get; set; } = new List<BaseNode>();

        /// <summary>
        /// Gets the entries of the scene.
        /// </summary>
        public List<SceneEntryNode> SceneEntries { get; set; } = new List<SceneEntryNode>();

        /// <summary>
        /// Gets the links between objects of the scene.
        /// </summary>
        [XmlArrayItem(typeof(SimpleConstraintNode)), XmlArrayItem(typeof(RopeConstraintNodeData))]
        public List<ConstraintNode> Constraints { get; set; } = new List<ConstraintNode>();

        /// <summary>
        /// Gets the camera views of the scene.
        /// </summary>
        public List<CameraBookmarkNode> CameraBookmarks { get; set; } = new List<CameraBookmarkNode>();

        /// <summary>
        /// Gets the paths characters of the scene can walk.
        /// </summary>
        public List<CharacterBehaviorNode> CharacterBehaviors { get; set; } = new List<CharacterBehaviorNode>();

        /// <summary>
        /// Gets or sets the fog and ambient light.
        /// </summary>
        public SceneGraphicalProperties GraphicalProperties { get; set; } = new SceneGraphicalProperties();

        /// <summary>
        /// Gets or sets the music.
        /// </summary>
        public SceneMusicalProperties MusicalProperties { get; set; } = new SceneMusicalProperties();

        /// <summary>
        /// Loads the art of the game objects of the scene.
        /// </summary>
        public void LoadContent(IContentManager content)
        {
            foreach (BaseNode node in Nodes)
            {
                if (node is GameObjectNodeData)
                {
                    ((GameObjectNodeData)node).GameObjectData.LoadContent(content);
                }
            }
        }
    }
}
