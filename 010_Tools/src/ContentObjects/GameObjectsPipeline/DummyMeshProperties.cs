using Microsoft.Xna.Framework;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The box that stands for a game object without a model.
    /// </summary>
    public class DummyMeshProperties
    {
        /// <summary>
        /// Gets or sets the size of the box, centered on the object's origin.
        /// </summary>
        public Vector3 Extents { get; set; } = new Vector3(1f);
    }
}
