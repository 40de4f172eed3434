namespace FreedomQuest.Common.Characters.AnimationManagement
{
    /// <summary>
    /// Specifies the hand states.
    /// </summary>
    public enum HandStates
    {
        /// <summary>
        /// Each value matches the HandAnimations value in the same position.
        /// </summary>
        Other,
        HasABigObjectInHand,
        HasASmallObjectInHand,
        IsTalkingToCharacterInHand
    }
}
