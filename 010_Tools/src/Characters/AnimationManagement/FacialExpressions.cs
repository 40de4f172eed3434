/*
 * Names the facial expressions a character can show; Normal is 0.
 */
namespace FreedomQuest.Common.Characters.AnimationManagement
{
    public enum FacialExpressions
    {
        Normal,
        Happy,
        Angry,
        Sad,
        Scared
    }
}
