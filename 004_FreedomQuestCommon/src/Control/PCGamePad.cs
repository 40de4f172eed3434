/*
 * Implements the input-device contract for a pad on the PC by reporting no input at all: both
 * press checks return false, both sticks read zero, state polling does nothing, and the mappings
 * passed in are only stored.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using FreedomQuest.Common.Configuration;

namespace FreedomQuest.Common.Control
{
    internal class PCGamePad : IInputDevice
    {
        private PCGamePadMappings mappings;
        
        public PCGamePad(PCGamePadMappings mappings)
        {
            this.mappings = mappings;
        }

        public void GetState()
        {
        }
        public bool IsKeyPressed(GameActionKey actionKey)
        {
            return false;
        }
        public bool IsKeyDown(GameActionKey actionKey)
        {
            return false;
        }

        public Vector2 MovementStick { get { return Vector2.Zero; } }
        public Vector2 CameraStick { get { return Vector2.Zero; } }
    }
}
