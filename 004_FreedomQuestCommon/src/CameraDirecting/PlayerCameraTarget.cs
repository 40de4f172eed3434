/*
 * Builds a character camera target for a player by passing the fixed values 0.5 and 1 to the base
 * class.
 */
#region Using Directives

using FreedomQuest.Common.Characters;

#endregion
namespace FreedomQuest.Common.CameraDirecting
{
    class PlayerCameraTarget : CharacterCameraTarget
    {
        public PlayerCameraTarget(Character character)
            : base(character, 0.5f, 1f)
        {
        }
    }
}
