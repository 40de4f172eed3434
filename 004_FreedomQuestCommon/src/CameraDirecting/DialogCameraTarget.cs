namespace FreedomQuest.Common.CameraDirecting
{
    using FreedomQuest.Common.Characters;

    /// <summary>Provides camera targets for characters, the bounding volume is the upper half of their body.</summary>
    internal class DialogCameraTarget : CharacterCameraTarget
    {
        /// <summary>Initializes a new instance of the DialogCameraTarget class.</summary>
        /// <param name="character">The character that should be used as camera target.</param>
        public DialogCameraTarget(Character character)
            : base(character, 0.5f, 1f)
        {
        }
    }
}
