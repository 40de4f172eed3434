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
        private List<BaseNode> nodes = new List<BaseNode>();
        private List<SceneEntryNode> sceneEntries = new List<SceneEntryNode>();
        private List<ConstraintNode> constraints = new List<ConstraintNode>();
        private List<CameraBookmarkNode> cameraBookmarks = new List<CameraBookmarkNode>();
        private List<CharacterBehaviorNode> characterBehaviors = new List<CharacterBehaviorNode>();
        private SceneGraphicalProperties graphicalProperties = new SceneGraphicalProperties();
        private SceneMusicalProperties musicalProperties = new SceneMusicalProperties();

        /// <summary>
        /// Gets the locators and game objects of the scene.
        /// </summary>
        [XmlArrayItem(typeof(LocatorNode)), XmlArrayItem(typeof(GameObjectNodeData))]
        public List<BaseNode> Nodes
        {
            get { return this.nodes; }
            set { this.nodes = value; }
        }

        /// <summary>
        /// Gets the entries of the scene.
        /// </summary>
        public List<SceneEntryNode> SceneEntries
        {
            get { return this.sceneEntries; }
            set { this.sceneEntries = value; }
        }

        /// <summary>
        /// Gets the links between objects of the scene.
        /// </summary>
        [XmlArrayItem(typeof(SimpleConstraintNode)), XmlArrayItem(typeof(RopeConstraintNodeData))]
        public List<ConstraintNode> Constraints
        {
            get { return this.constraints; }
            set { this.constraints = value; }
        }

        /// <summary>
        /// Gets the camera views of the scene.
        /// </summary>
        public List<CameraBookmarkNode> CameraBookmarks
        {
            get { return this.cameraBookmarks; }
            set { this.cameraBookmarks = value; }
        }

        /// <summary>
        /// Gets the paths characters of the scene can walk.
        /// </summary>
        public List<CharacterBehaviorNode> CharacterBehaviors
        {
            get { return this.characterBehaviors; }
            set { this.characterBehaviors = value; }
        }

        /// <summary>
        /// Gets or sets the fog and ambient light.
        /// </summary>
        public SceneGraphicalProperties GraphicalProperties
        {
            get { return this.graphicalProperties; }
            set { this.graphicalProperties = value; }
        }

        /// <summary>
        /// Gets or sets the music.
        /// </summary>
        public SceneMusicalProperties MusicalProperties
        {
            get { return this.musicalProperties; }
            set { this.musicalProperties = value; }
        }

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
