namespace Tools.GameTypes.GameObjects.AttachedObjects
{
    /// <summary>
    /// A 3D sound that plays at a bone when an action of the object asks for it.
    /// </summary>
    public class AttachedSound : AttachedObject
    {
        /// <summary>
        /// Gets or sets the name of the cue to play.
        /// </summary>
        public string CueName { get; set; }
    }
}
