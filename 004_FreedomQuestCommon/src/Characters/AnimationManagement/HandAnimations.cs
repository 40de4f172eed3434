/*
 * Names the hand animations by what the hand holds.
 */
namespace FreedomQuest.Common.Characters.AnimationManagement
{
    public enum HandAnimations
    {
        Other,
        ObjectInHandBig,
        ObjectInHandSmall,
        TalkingToCharacterInHand
    }
}
