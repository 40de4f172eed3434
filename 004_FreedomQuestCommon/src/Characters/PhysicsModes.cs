/*
 * Whether an object uses its default physics or has physics off.
 */
namespace FreedomQuest.Common.Characters
{
    public enum PhysicsModes
    {
        Default,
        Off
    }
}
