namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Describes how how the shadows should be.
    /// </summary>
    public enum ShadowQuality
    {
        /// <summary>
        /// No shadows will be generated
        /// </summary>
        Disabled,
        /// <summary>
        /// Shadows will be 512x512 
        /// </summary>
        On512,
        /// <summary>
        /// Shadows will be 1024x1024
        /// </summary>
        On1024,
        /// <summary>
        /// Shadows will be 2048x2048
        /// </summary>
        On2048
    }
}
