using Tools.GameTypes.GameObjects.Physics;

namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The physical body of a game object.
    /// </summary>
    public class PhysicalAttributes
    {
        private float mass = 1f;
        private float friction = 0.5f;

        /// <summary>
        /// Gets or sets how the object takes part in the simulation.
        /// </summary>
        public CollisionType CollisionType { get; set; }

        /// <summary>
        /// Gets or sets the mass.
        /// </summary>
        public float Mass
        {
            get { return this.mass; }
            set { this.mass = value; }
        }

        /// <summary>
        /// Gets or sets the friction coefficient.
        /// </summary>
        public float Friction
        {
            get { return this.friction; }
            set { this.friction = value; }
        }

        /// <summary>
        /// Gets or sets the restitution (bounciness).
        /// </summary>
        public float Restitution { get; set; }

        /// <summary>
        /// Gets or sets the material id that picks collision sounds and actions.
        /// </summary>
        public string MaterialId { get; set; }
    }
}
