namespace Tools.ContentObjects.GameObjectsPipeline.Actions
{
    /// <summary>
    /// The kinds of attachments an object action drives.
    /// </summary>
    public enum ObjectActionTargets
    {
        /// <summary>
        /// The function value scales the intensity of an attached light.
        /// </summary>
        Light,
        /// <summary>
        /// The function value is the power of an attached particle system.
        /// </summary>
        Particle,
        /// <summary>
        /// An attached sound plays each time the function value rises above zero.
        /// </summary>
        Sound
    }
}
