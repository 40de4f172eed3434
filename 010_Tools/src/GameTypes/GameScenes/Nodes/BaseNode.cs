using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A node placed in a scene file.
    /// </summary>
    public abstract class BaseNode
    {
        private Matrix transformation = Matrix.Identity;

        /// <summary>
        /// Gets or sets the world placement of the node.
        /// </summary>
        public Matrix Transformation
        {
            get { return this.transformation; }
            set { this.transformation = value; }
        }
    }
}
