/*
 * Splits a character's hand skeleton into two bone sets and drives each through its own
 * MultiBlendController, so the hand can either follow the body animation or switch to a looping
 * hand pose. The upper set is the root hand bone's subtree minus the middle bone's subtree, and
 * the middle bone's subtree forms the lower set. Callers construct it with the body controller,
 * call SetAnimation for the three pose kinds, call AssignControllers, and then call Update each
 * frame. Until all three poses exist, Update does nothing and every transform comes straight from
 * the body controller. Each set's blend target is chosen from the body's current animation and
 * CurrentHandState.
 */
using System;
using System.Collections.Generic;
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    /// <summary>
    /// Manages the conrollers of the hand, so that they can be blended with body controllers.
    /// </summary>
    class HandAnimationController : IAnimationController, IMultiBlendController
    {
        /// <summary>
        /// Seconds each crossfade takes when Update moves a bone set to another controller; it is
        /// passed to BlendTo together with the frame time.
        /// </summary>
        const float blendDuration = 0.5f;

        BodyAnimationController bodyController;
        BonePose rootHandBone;
        BonePose middleHandBone;
        HandStates currentHandState;

        /// <summary>
        /// Keyed by the int value of HandAnimations. The body controller is stored under Other at
        /// construction, so Other resolves even before any pose is set.
        /// </summary>
        Dictionary<int, IAnimationController> animations = new Dictionary<int, IAnimationController>();
        List<BonePose> upperBones = new List<BonePose>();
        List<BonePose> lowerBones = new List<BonePose>();

        MultiBlendController upperBonesBlendController = new MultiBlendController();
        MultiBlendController lowerBonesBlendController = new MultiBlendController();

        public HandAnimationController(BodyAnimationController bodyController)
        {
            if (bodyController == null)
                throw new ArgumentNullException("bodyController");
            this.bodyController = bodyController;

            animations[(int)HandAnimations.Other] = bodyController;
        }

        public void SetAnimation(HandAnimations handAnimation, AnimationInfo animationInfo)
        {
            // Each pose is a linear interpolation controller set to loop, so a held pose keeps
            // playing for as long as it is blended in.
            InterpolationController controller = new InterpolationController(animationInfo, InterpolationMethod.Linear);
            controller.IsLooping = true;
            animations[(int)handAnimation] = controller;

            // The new controller joins both blend sets at weight 0, so it has no effect until
            // Update blends toward it.
            upperBonesBlendController.ControllerWeightDictionary.Add(controller, 0);
            lowerBonesBlendController.ControllerWeightDictionary.Add(controller, 0);
        }

        public void AssignControllers(BonePose rootHandBone, BonePose middleHandBone)
        {
            // Both bones are stored before the walks below, because GetUpperBones stops at
            // middleHandBone.
            this.rootHandBone = rootHandBone;
            this.middleHandBone = middleHandBone;

            // Blending to the body controller with zero duration starts both sets on the body pose
            // before any Update runs.
            upperBonesBlendController.BlendTo(bodyController, 0, 1);
            lowerBonesBlendController.BlendTo(bodyController, 0, 1);

            GetUpperBones(rootHandBone);
            GetLowerBones(middleHandBone);
        }

        /// <summary>
        /// Depth-first walk from the root hand bone that adds each bone to upperBones and hands its
        /// control to the upper blend set. It returns at middleHandBone, so that bone and
        /// everything under it are left for GetLowerBones. If middleHandBone is not below the root,
        /// the whole root subtree ends up in the upper set.
        /// </summary>
        private void GetUpperBones(BonePose bone)
        {
            if (bone == null)
                return;

            if (bone == middleHandBone)
                return;

            upperBones.Add(bone);
            bone.CurrentController = upperBonesBlendController;

            foreach (BonePose i in bone.Children)
            {
                GetUpperBones(i);
            }
        }

        /// <summary>
        /// Same walk without a stop bone: the middle bone and all of its descendants go to the
        /// lower set.
        /// </summary>
        private void GetLowerBones(BonePose bone)
        {
            if (bone == null)
                return;

            lowerBones.Add(bone);
            bone.CurrentController = lowerBonesBlendController;

            foreach (BonePose i in bone.Children)
            {
                GetLowerBones(i);
            }
        }

        public HandStates CurrentHandState
        {
            get { return currentHandState; }
            set { currentHandState = value; }
        }

        public void Update(float elapsedTime)
        {
            // Without all three hand poses there is nothing to blend toward, so the frame is
            // skipped and the blend sets keep their last targets.
            if (animations.ContainsKey((int)HandAnimations.ObjectInHandBig) == false ||
                animations.ContainsKey((int)HandAnimations.ObjectInHandSmall) == false ||
                animations.ContainsKey((int)HandAnimations.TalkingToCharacterInHand) == false)
                return;

            ((animations[(int)HandAnimations.ObjectInHandBig] as InterpolationController)).Update(elapsedTime);
            ((animations[(int)HandAnimations.ObjectInHandSmall] as InterpolationController)).Update(elapsedTime);
            ((animations[(int)HandAnimations.TalkingToCharacterInHand] as InterpolationController)).Update(elapsedTime);

            // The three pose controllers are advanced above whether or not they are blended in.
            // Locomotion, jumping and talking let both sets follow the hand state. Crouching and
            // pushing keep the upper set on the body and put only the lower set on the hand state.
            // Pick-ups, throwing and death return both sets to the body. Any other body animation
            // throws.
            switch (bodyController.CurrentBodyAnimation)
            {
                case BodyAnimations.Stand:
                case BodyAnimations.Walk:
                case BodyAnimations.WalkStealth:
                case BodyAnimations.Run:
                case BodyAnimations.TurnToLeft:
                case BodyAnimations.TurnToRight:
                case BodyAnimations.JumpStart:
                case BodyAnimations.InMidAir:
                case BodyAnimations.JumpEnd:
                case BodyAnimations.Talk:
                    upperBonesBlendController.BlendTo(GetAnimationForCurrentHandState(), blendDuration, elapsedTime);
                    lowerBonesBlendController.BlendTo(GetAnimationForCurrentHandState(), blendDuration, elapsedTime);
                    break;
                case BodyAnimations.CrouchStart:
                case BodyAnimations.Crouch:
                case BodyAnimations.CrouchEnd:
                case BodyAnimations.Push:
                    upperBonesBlendController.BlendTo(animations[(int)HandAnimations.Other], blendDuration, elapsedTime);
                    lowerBonesBlendController.BlendTo(GetAnimationForCurrentHandState(), blendDuration, elapsedTime);
                    break;
                case BodyAnimations.PickUpLow:
                case BodyAnimations.PickUpMiddle:
                case BodyAnimations.PickUpMiddleHigh:
                case BodyAnimations.PickUpHigh:
                case BodyAnimations.Throw:
                case BodyAnimations.Death:
                    upperBonesBlendController.BlendTo(animations[(int)HandAnimations.Other], blendDuration, elapsedTime);
                    lowerBonesBlendController.BlendTo(animations[(int)HandAnimations.Other], blendDuration, elapsedTime);
                    break;
                default:
                    throw new ApplicationException("Unexpected body animation: " + bodyController.CurrentBodyAnimation);
            }
        }

        /// <summary>
        /// Maps the hand state to its stored controller, with Other returning the body controller.
        /// It relies on Update's check that the three poses exist, since a missing key would throw
        /// on lookup.
        /// </summary>
        private IAnimationController GetAnimationForCurrentHandState()
        {
            switch (currentHandState)
            {
                case HandStates.Other:
                    return animations[(int)HandAnimations.Other];
                case HandStates.HasABigObjectInHand:
                    return animations[(int)HandAnimations.ObjectInHandBig];
                case HandStates.HasASmallObjectInHand:
                    return animations[(int)HandAnimations.ObjectInHandSmall];
                case HandStates.IsTalkingToCharacterInHand:
                    return animations[(int)HandAnimations.TalkingToCharacterInHand];
                default:
                    throw new ApplicationException("Unexpected hand state: " + currentHandState);
            }
        }

        #region IAnimationController Members

        public event EventHandler AnimationTracksChanged;
        void RaiseAnimationTrackChanged()
        {
            if (AnimationTracksChanged != null)
                AnimationTracksChanged(this, EventArgs.Empty);
        }

        public bool ContainsAnimationTrack(BonePose pose)
        {
            // Linear search of both lists; a bone outside the two hand subtrees returns false.
            return upperBones.Contains(pose) || lowerBones.Contains(pose);
        }

        public Matrix GetBoneCurrentTransform(BonePose pose)
        {
            // Mirrors Update's guard: until all three poses are set, every bone reads the body
            // transform directly.
            if (animations.ContainsKey((int)HandAnimations.ObjectInHandBig) == false ||
                animations.ContainsKey((int)HandAnimations.ObjectInHandSmall) == false ||
                animations.ContainsKey((int)HandAnimations.TalkingToCharacterInHand) == false)
                return bodyController.GetBoneCurrentTransform(pose);

            // Any bone not in upperBones, including one in neither list, is read from the lower
            // blend set.
            if (upperBones.Contains(pose))
                return upperBonesBlendController.GetBoneCurrentTransform(pose);
            return lowerBonesBlendController.GetBoneCurrentTransform(pose);
        }

        #endregion

        #region IMultiBlendController Members

        /// <summary>
        /// These IMultiBlendController members expose only the lower blend set; the upper set's
        /// weights cannot be reached through them.
        /// </summary>
        public System.Collections.Generic.IDictionary<IAnimationController, float> ControllerWeightDictionary
        {
            get { return lowerBonesBlendController.ControllerWeightDictionary; }
        }

        public System.Collections.Generic.IList<IAnimationController> Controllers
        {
            get { return lowerBonesBlendController.Controllers; }
        }

        public float this[IAnimationController controller]
        {
            get { return lowerBonesBlendController[controller]; }
        }

        #endregion
    }
}
