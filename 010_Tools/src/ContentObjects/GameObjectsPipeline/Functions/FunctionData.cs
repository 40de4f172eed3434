using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Tools.ContentObjects.GameObjectsPipeline.Functions
{
    /// <summary>
    /// The definition of a function: a curve of values over the time of one animation clip.
    /// </summary>
    public class FunctionData
    {
        private List<Vector2> keys = new List<Vector2>();

        /// <summary>
        /// Gets or sets the id of the function within its object.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the function.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the animation clip the curve follows.
        /// </summary>
        public string AnimationName { get; set; }

        /// <summary>
        /// Gets the keys of the curve in time order: X is the time in seconds, Y the value.
        /// </summary>
        public List<Vector2> Keys
        {
            get { return this.keys; }
            set { this.keys = value; }
        }
    }
}
