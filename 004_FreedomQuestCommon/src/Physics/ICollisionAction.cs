namespace FreedomQuest.Common.Physics
{
    /// <summary>
    /// Defines a collision action interface.
    /// </summary>
    public interface ICollisionAction
    {
        /// <summary>
        /// Runs with the specified contact.
        /// </summary>
        /// <param name="contact">The contact.</param>
        void Run(ExtendedContactData contact);
    }
}
