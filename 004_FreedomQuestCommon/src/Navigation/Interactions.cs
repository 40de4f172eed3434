/*
 * Bit flags, one bit each, so interactions combine with bitwise OR; for example UseObjectInWorld |
 * ThrowObjectInHand is 1 + 32 = 33.
 */
using System;

namespace FreedomQuest.Common.Navigation
{
    /// <summary>
    /// Lists the valid interactions combinations.
    /// </summary>
    [Flags]
    public enum Interactions
    {
        None = 0,
        UseObjectInWorld = 1 << 0,
        PickupObjectInWorld = 1 << 1,
        TalkToCharacterInWorld = 1 << 2,
        UseObjectInHandOnSelf = 1 << 3,
        UseObjectInHandOnAnother = 1 << 4,
        ThrowObjectInHand = 1 << 5,
        GiveObjectInHandToCharacter = 1 << 6,
        TalkToObjectInHand = 1 << 7
    }
}
