/*
 * Names the animation roles a character maps to clip lists; AnimationMapping's indexer finds an
 * entry by one of these values and returns an empty list for a role that no entry has.
 */
namespace Tools.GameTypes.GameObjects.Characters
{
    /// <summary>
    /// The animation roles a character model maps its clips to.
    /// </summary>
    public enum CharacterAnimations
    {
        /// <summary>
        /// Facial roles come in idle and talk pairs for five moods, normal through scared.
        /// </summary>
        NormalIdleFacialAnimation,
        NormalTalkFacialAnimation,
        HappyIdleFacialAnimation,
        HappyTalkFacialAnimation,
        SadIdleFacialAnimation,
        SadTalkFacialAnimation,
        AngryIdleFacialAnimation,
        AngryTalkFacialAnimation,
        ScaredIdleFacialAnimation,
        ScaredTalkFacialAnimation,
        /// <summary>
        /// Body roles for movement and actions follow, some with separate start and end roles.
        /// </summary>
        StandBodyAnimation,
        WalkBodyAnimation,
        WalkStealthBodyAnimation,
        RunBodyAnimation,
        TalkBodyAnimation,
        ThrowBodyAnimation,
        PushBodyAnimation,
        InAirBodyAnimation,
        JumpStartBodyAnimation,
        JumpEndBodyAnimation,
        CrouchBodyAnimation,
        CrouchStartBodyAnimation,
        CrouchEndBodyAnimation,
        DeathBodyAnimation,
        TurnLeftBodyAnimation,
        TurnRightBodyAnimation,
        PickUpLowBodyAnimation,
        PickUpMiddleBodyAnimation,
        PickUpMiddleHighBodyAnimation,
        PickUpHighBodyAnimation,
        FaceBodyAnimationBlending
    }
}
