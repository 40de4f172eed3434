/*
 * Contract for circuit parts: an on/off flag, a timed update, and a bool-returning UpdateState.
 */
namespace FreedomQuest.Episode101.MiniGames
{
    interface ICircuitPart
    {
        bool UpdateState();
        void Update(float elapsedTime);
        bool IsOn { get; set; }
    }
}
