namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// Represents a potential contact, so two rigid bodies that have to be checked
    /// in a later stage of the collition detection.
    /// </summary>
    /// <remarks>
    /// The reason for the existence of PontentialContact is because we don't actually
    /// record every collition that occurs in the world. We leave a set of objects that
    /// interpenetrate each other.
    /// </remarks>
    public class PotentialContact
    {
        /// <summary>
        /// Holds the rigid bodies of the potential contact.
        /// </summary>
        /// <remarks>
        /// The rigid bodies are stored in an array rather than in two properties so
        /// they can be used in other methods.
        /// </remarks>
        public RigidBody[] body = new RigidBody[2];

        /// <summary>
        /// Optional additional data can be attached to the PotentialContact.
        /// </summary>
        public object additionalData;

        /// <summary>
        /// Initializes a new PotentialContact.
        /// </summary>
        /// <param name="body1">The first body of the potential contact.</param>
        /// <param name="body2">The second body of the potential contact.</param>
        /// <param name="additionalData">Some optional additional data that can be attached
        /// to the PotentialContact.</param>
        public PotentialContact(RigidBody body1, RigidBody body2, object additionalData)
        {
            // The order of the two bodies is kept as passed; nothing here sorts them or rejects
            // the same body twice.
            body[0] = body1;
            body[1] = body2;
            // May be null; nothing here reads it.
            this.additionalData = additionalData;
        }
    }
}
