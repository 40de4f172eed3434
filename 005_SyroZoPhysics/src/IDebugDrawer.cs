using Microsoft.Xna.Framework;

namespace SyroZo.Physics
{
    /// <summary>
    /// Interface for a debug drawer, which allows the physic library to draw contacts et cetera.
    /// </summary>
    public interface IDebugDrawer
    {
        #region Methods

        /// <summary>
        /// Gets called at the beginning of every frame.
        /// </summary>
        void PrepareForNewFrame();
        
        /// <summary>
        /// Draws a contact.
        /// </summary>
        /// <param name="position">The position of the contact.</param>
        /// <param name="normal">The normal of the contact.</param>
        void DrawContact(Vector3 position, Vector3 normal);
        
        /// <summary>
        /// Draws a bounding box.
        /// </summary>
        /// <param name="boundingVolume">The bounding box.</param>
        void DrawBoundingVolume(BoundingBox boundingVolume);

        #endregion
    }
}
