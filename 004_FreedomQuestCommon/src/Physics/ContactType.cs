namespace FreedomQuest.Common.Physics
{
    /// <summary>
    /// Descibres the valid contact types.
    /// </summary>
    public enum ContactType
    {
        /// <summary>
        /// None means no contact occurred.
        /// </summary>
        None,
        Hit,
        Slide
    }
}
