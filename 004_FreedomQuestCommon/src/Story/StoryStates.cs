using System.Linq;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// Values that represents states a story engine can be in. .
    /// </summary>
    public enum StoryStates
    {
        /// <summary>
        /// The engine has been paused
        /// </summary>
        Paused,
        /// <summary>
        /// The engine has nothing to do
        /// </summary>
        Standby,
        /// <summary>
        /// There is a dialog that does not prevent the user from interacting with the rest of the game
        /// </summary>
        NonObstructiveDialog,
        /// <summary>
        /// There is a dialog the blocks the user from interacting with the rest of the game
        /// </summary>
        ObstructiveDialog,
        /// <summary>
        /// A dialog that waits for the player to choose among several options.
        /// </summary>
        DialogMultiChoice,
        /// <summary>
        /// A scripted cut scene is playing.
        /// </summary>
        CutScene
    }
}
