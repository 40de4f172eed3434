namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Interface for an object which creates contacts and adds them to a contact registry.
    /// </summary>
    public interface IContactGenerator
    {
        /// <summary>
        /// Adds the created contacts to a contact registry.
        /// </summary>
        /// <param name="contactRegistry">The contact registry.</param>
        void AddContact(IContactRegistry contactRegistry);
    }
}
