using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A box where characters enter a scene or leave it for another one.
    /// </summary>
    public class SceneEntryNode
    {
        private int exitSceneEnteranceId = -1;

        /// <summary>
        /// Gets or sets the id of the entry within its scene.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the scene this entry leads to; empty for an entry that is not an exit.
        /// </summary>
        public string ExitSceneId { get; set; }

        /// <summary>
        /// Gets or sets the id of the entry of the other scene to arrive at; -1 for none.
        /// </summary>
        public int ExitSceneEnteranceId
        {
            get { return this.exitSceneEnteranceId; }
            set { this.exitSceneEnteranceId = value; }
        }

        /// <summary>
        /// Gets or sets the center of the bottom of the box.
        /// </summary>
        public Vector3 Position { get; set; }

        /// <summary>
        /// Gets or sets the direction a character moves in to leave through the entry.
        /// </summary>
        public Vector3 Direction { get; set; }

        /// <summary>
        /// Gets or sets the size of the box.
        /// </summary>
        public Vector3 Extents { get; set; }

        /// <summary>
        /// Gets or sets how far from the entry an arriving character is placed.
        /// </summary>
        public float PlayerEvadeFactor { get; set; }
    }
}
