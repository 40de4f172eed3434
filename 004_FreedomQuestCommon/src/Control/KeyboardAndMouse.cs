/*
 * Implements the input-device interface for keyboard and mouse with fixed results. GetState does
 * nothing, every action key reports neither pressed nor down, and both sticks read zero. The
 * constructor only stores the game services and mappings it is given.
 */
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework.Design;
using FreedomQuest.Common.Configuration;

namespace FreedomQuest.Common.Control
{
    /// <summary>
    /// InputDevice class for the keyboard and mouse.
    /// </summary>
    public class KeyboardAndMouse : IInputDevice
    {
        #region Simulated Key Names

        /// <summary>
        /// Fixed string names for the five mouse buttons, public so other code can refer to mouse
        /// buttons by these names.
        /// </summary>
        public const string MouseLeftButtonName = "Mouse Left Button";
        public const string MouseRightButtonName = "Mouse Right Button";
        public const string MouseMiddleButtonName = "Mouse Middle Button";
        public const string MouseXButton1Name = "Mouse XButton 1";
        public const string MouseXButton2Name = "Mouse XButton 2";

        #endregion

        const float maxMouseMoveInOneFrame = 20;

        Vector2 mouseMove = Vector2.Zero;
        KeyboardAndMouseMappings mappings = null;
        GameServices gameServices = null;

        public KeyboardAndMouse(GameServices gameServices, KeyboardAndMouseMappings mappings)
        {
            this.mappings = mappings;
            this.gameServices = gameServices;
        }

        #region IInputDevice Members
        public void GetState()
        {
        }

        /// <summary>
        /// Returns false for every action key, so this device never triggers an action.
        /// </summary>
        public bool IsKeyPressed(GameActionKey actionKey)
        {
            return false;
        }

        public bool IsKeyDown(GameActionKey actionKey)
        {
            return false;
        }

        /// <summary>
        /// A zero vector means no movement input; CameraStick behaves the same way.
        /// </summary>
        public Vector2 MovementStick
        {
            get
            {
                return Vector2.Zero;
            }
        }

        public Vector2 CameraStick
        {
            get
            {
                return Vector2.Zero;
            }
        }

        #endregion
    }
}
