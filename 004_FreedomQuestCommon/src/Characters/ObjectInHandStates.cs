namespace FreedomQuest.Common.Characters
{
    /// <summary>
    /// The state that the object in hand is currently in
    /// </summary>
    public enum ObjectInHandStates
    {
        /// <summary>
        /// Phases an object in hand moves through.
        /// </summary>
        Standby,
        PickingUp,
        Throwing,
        PuttingIntoInventory,
        GettingFromInventory,
    }
}
