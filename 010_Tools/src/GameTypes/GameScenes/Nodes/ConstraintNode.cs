using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A physical link between two scene objects, given by their node ids.
    /// </summary>
    public abstract class ConstraintNode
    {
        /// <summary>
        /// Gets or sets the node id of the first object.
        /// </summary>
        public int Node1Id { get; set; }

        /// <summary>
        /// Gets or sets the link point on the first object, in its own space.
        /// </summary>
        public Vector3 Node1Offset { get; set; }

        /// <summary>
        /// Gets or sets the node id of the second object.
        /// </summary>
        public int Node2Id { get; set; }

        /// <summary>
        /// Gets or sets the link point on the second object, in its own space.
        /// </summary>
        public Vector3 Node2Offset { get; set; }
    }
}
