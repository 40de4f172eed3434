using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameScenes.AI
{
    /// <summary>
    /// A point of a character's path and how long the character stays there.
    /// </summary>
    public class PathWayPoint
    {
        private Matrix transformation = Matrix.Identity;

        /// <summary>
        /// Gets or sets the placement of the way point; the character faces its forward vector.
        /// </summary>
        public Matrix Transformation
        {
            get { return this.transformation; }
            set { this.transformation = value; }
        }

        /// <summary>
        /// Gets or sets the seconds the character waits at the way point.
        /// </summary>
        public float Duration { get; set; }
    }
}
