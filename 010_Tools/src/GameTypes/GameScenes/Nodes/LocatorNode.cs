namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A named placement in a scene.
    /// </summary>
    public class LocatorNode : SceneObjectNode
    {
        /// <summary>
        /// Gets or sets the name the scene code looks the locator up by.
        /// </summary>
        public string Name { get; set; }
    }
}
