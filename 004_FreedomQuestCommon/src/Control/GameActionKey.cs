/*
 * Abstract game actions that input devices map keys to, queried through IsKeyPressed and
 * IsKeyDown.
 */
namespace FreedomQuest.Common.Control
{
    public enum GameActionKey
    {
        UnitUp,
        UnitDown,
        UnitLeft,
        UnitRight,
        Interaction,
        PrimaryItemAction,
        SecondaryItemAction,
        BuddySwitch,
        Jump,
        Crouch,
        Inventory,
        Menu,
        Back
    }
}
