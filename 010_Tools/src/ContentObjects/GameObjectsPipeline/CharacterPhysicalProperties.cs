namespace Tools.ContentObjects.GameObjectsPipeline
{
    /// <summary>
    /// The body and movement values of a character.
    /// </summary>
    public class CharacterPhysicalProperties
    {
        /// <summary>
        /// Gets or sets the height of the character.
        /// </summary>
        public float Height { get; set; }

        /// <summary>
        /// Gets or sets the width of the character.
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// Gets or sets the length of the ray that keeps the character above the ground.
        /// </summary>
        public float RayLength { get; set; }

        /// <summary>
        /// Gets or sets the width of the ray that keeps the character above the ground.
        /// </summary>
        public float RayWidth { get; set; }

        /// <summary>
        /// Gets or sets the top speed of the character.
        /// </summary>
        public float MaxMovementSpeed { get; set; }

        /// <summary>
        /// Gets or sets the strength of a jump.
        /// </summary>
        public float JumpPower { get; set; }

        /// <summary>
        /// Gets or sets whether the character always runs rather than walks.
        /// </summary>
        public bool AlwaysRun { get; set; }

        /// <summary>
        /// Gets or sets the material id of the feet, which picks the footstep sounds.
        /// </summary>
        public string FeetMaterialId { get; set; }
    }
}
