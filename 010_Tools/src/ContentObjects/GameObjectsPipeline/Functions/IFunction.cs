namespace Tools.ContentObjects.GameObjectsPipeline.Functions
{
    /// <summary>
    /// A named value of a game object that changes as the object animates, e.g. a footstep
    /// signal that is above zero while a foot touches the ground.
    /// </summary>
    public interface IFunction
    {
        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the value of the function for the current frame.
        /// </summary>
        float CurrentValue { get; }
    }
}
