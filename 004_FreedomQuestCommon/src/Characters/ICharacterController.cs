/*
 * Contract for a character controller, stepped by elapsed time and switchable on or off.
 */
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Common.Characters
{
    public interface ICharacterController
    {
        void Update(float elapsedTime);

        bool Enabled { get; set; }
    }
}
