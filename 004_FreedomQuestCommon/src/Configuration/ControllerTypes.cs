/*
 * The kinds of input hardware the game can be configured for.
 */
namespace FreedomQuest.Common.Configuration
{
    public enum ControllerTypes
    {
        XBOX360Controller,
        KeyboardAndMouse,
        PCGamePad
    }
}
