/*
 * Names the body animations a character plays, with jump and crouch each split into start, loop
 * and end phases.
 */
namespace FreedomQuest.Common.Characters.AnimationManagement
{
    public enum BodyAnimations
    {
        Stand,
        Walk,
        WalkStealth,
        Run,
        TurnToLeft,
        TurnToRight,
        JumpStart,
        InMidAir,
        JumpEnd,
        CrouchStart,
        Crouch,
        CrouchEnd,
        Push,
        PickUpLow,
        PickUpMiddle,
        PickUpMiddleHigh,
        PickUpHigh,
        Throw,
        Death,
        Talk
    }
}
