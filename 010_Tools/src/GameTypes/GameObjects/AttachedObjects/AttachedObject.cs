using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// Something placed on a bone of a game object's model: a locator, a light, a particle system
    /// or a sound.
    /// </summary>
    public class AttachedObject
    {
        private Matrix offset = Matrix.Identity;

        /// <summary>
        /// Gets or sets the id, unique among the attachments of one object.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name the game code looks the attachment up by.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the index of the model bone the attachment follows.
        /// </summary>
        public int BoneIndex { get; set; }

        /// <summary>
        /// Gets or sets the placement relative to the bone.
        /// </summary>
        public Matrix Offset
        {
            get { return this.offset; }
            set { this.offset = value; }
        }
    }
}
