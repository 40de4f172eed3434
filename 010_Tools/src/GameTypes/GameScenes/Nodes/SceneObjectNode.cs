namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A scene node that becomes an entity of the scene.
    /// </summary>
    public abstract class SceneObjectNode : BaseNode
    {
        /// <summary>
        /// Gets or sets the entity id the node gives its entity.
        /// </summary>
        public int? Id { get; set; }
    }
}
