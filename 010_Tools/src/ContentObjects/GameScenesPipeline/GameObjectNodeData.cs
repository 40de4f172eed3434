using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.GameScenes.Nodes;

namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// A game object placed in a scene: an item, a character or a scene object.
    /// </summary>
    public class GameObjectNodeData : SceneObjectNode
    {
        /// <summary>
        /// Gets or sets the definition of the object.
        /// </summary>
        public GameObjectData GameObjectData { get; set; }
    }
}
