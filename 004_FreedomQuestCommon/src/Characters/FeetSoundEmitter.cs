/*
 * Gives the audio system a sound source that follows a physical character's rigid body, with fixed
 * world forward and up directions and zero velocity.
 */
using Microsoft.Xna.Framework;
using SyroZo.Physics.PhysicalCharacters;
using SyroZo.Audio;

namespace FreedomQuest.Common.Characters
{
    class FeetSoundEmitter : IAudioEmitter
    {
        private PhysicalCharacter physicalCharacter;

        public FeetSoundEmitter(PhysicalCharacter physicalCharacter)
        {
            this.physicalCharacter = physicalCharacter;
        }

        #region IAudioEmitter Members

        public Vector3 Forward
        {
            get { return Vector3.Forward; }
        }

        public Vector3 Position
        {
            // The body's position is read on each access rather than stored, so the value returned
            // always matches where the body is at that moment.
            get { return physicalCharacter.RigidBody.Position; }
        }

        public Vector3 Up
        {
            get { return Vector3.Up; }
        }

        public Vector3 Velocity
        {
            get { return Vector3.Zero; }
        }

        #endregion
    }
}
