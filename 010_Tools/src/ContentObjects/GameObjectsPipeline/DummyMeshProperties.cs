using Microsoft.Xna.Framework;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The box that stands for a game object without a model.
    /// </summary>
    public class DummyMeshProperties
    {
        private Vector3 extents = new Vector3(1f);

        /// <summary>
        /// Gets or sets the size of the box, centered on the object's origin.
        /// </summary>
        public Vector3 Extents
        {
            get { return this.extents; }
            set { this.extents = value; }
        }
    }
}
