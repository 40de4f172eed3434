namespace FreedomQuest.Common.Configuration
{
    /// <summary>
    /// Specifies all inputs actions that can be used in the game.
    /// </summary>
    public enum GameInputActions
    {
        /// <summary>
        /// Actions the player can bind to input. This set includes Run, which GameActionKey does
        /// not have.
        /// </summary>
        Up,
        Down,
        Left,
        Right,
        Interaction,
        PrimaryItemAction,
        SecondaryItemAction,
        BuddySwitch,
        Jump,
        Run,
        Crouch,
        Inventory,
        Menu,
        Back
    }
}
