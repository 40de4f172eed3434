using Microsoft.Xna.Framework;

namespace Tools.GameTypes.GameScenes.Nodes
{
    /// <summary>
    /// A named camera view of a scene.
    /// </summary>
    public class CameraBookmarkNode
    {
        private Vector3 upVector = Vector3.Up;
        private float fieldOfView = MathHelper.PiOver4;

        /// <summary>
        /// Gets or sets the entity id of the bookmark.
        /// </summary>
        public int? Id { get; set; }

        /// <summary>
        /// Gets or sets the name the scene code looks the bookmark up by.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the camera position.
        /// </summary>
        public Vector3 Position { get; set; }

        /// <summary>
        /// Gets or sets the point the camera looks at.
        /// </summary>
        public Vector3 Target { get; set; }

        /// <summary>
        /// Gets or sets the camera up vector.
        /// </summary>
        public Vector3 UpVector
        {
            get { return this.upVector; }
            set { this.upVector = value; }
        }

        /// <summary>
        /// Gets or sets the field of view, in radians.
        /// </summary>
        public float FieldOfView
        {
            get { return this.fieldOfView; }
            set { this.fieldOfView = value; }
        }
    }
}
