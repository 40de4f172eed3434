namespace Tools.ContentObjects.GameObjectsPipeline.Actions
{
    /// <summary>
    /// Links a function of a game object to one of its attachments.
    /// </summary>
    public class ObjectAction
    {
        /// <summary>
        /// Gets or sets the id of the function that drives the action.
        /// </summary>
        public int FunctionId { get; set; }

        /// <summary>
        /// Gets or sets the kind of attachment driven.
        /// </summary>
        public ObjectActionTargets Target { get; set; }

        /// <summary>
        /// Gets or sets the attachment id of the light, particle system or sound driven.
        /// </summary>
        public int TargetId { get; set; }
    }
}
