using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Control
{
    /// <summary>
    /// Describes the interface for device used for input.
    /// </summary>
    public interface IInputDevice
    {
        /// <summary>
        /// Reads the device's state.
        /// </summary>
        void GetState();

        /// <summary>
        /// Determines whether the key corresponding to the game action was pressed.
        /// It won't return true again until key have been release first
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <returns></returns>
        bool IsKeyPressed(GameActionKey actionKey);
        /// <summary>
        /// Determines whether the key corresponding to the game action is pressed.
        /// It will continue to return true as long as the key is pressed
        /// </summary>
        /// <param name="actionKey">The action key.</param>
        /// <returns></returns>
        bool IsKeyDown(GameActionKey actionKey);

        /// <summary>
        /// Gets the position of the unit stick (if any) 
        /// </summary>
        /// <value>The unit stick.</value>
        Vector2 MovementStick { get; }

        /// <summary>
        /// Gets the position of the camera stick (if any) 
        /// </summary>
        /// <value>The camera stick.</value>
        Vector2 CameraStick { get; }
    }
}
