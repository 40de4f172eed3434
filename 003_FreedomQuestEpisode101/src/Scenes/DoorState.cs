/*
 * Four door states: two settled (Opened, Closed) and two in transition.
 */
namespace FreedomQuest.Episode101.Scenes
{
    enum DoorState
    {
        Opening,
        Opened,
        Closing,
        Closed
    }
}
