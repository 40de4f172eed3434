/*
 * Drives a character's body animation by grouping interpolation controllers into one
 * AnimationCollection per BodyAnimations value. Every controller is also registered in a
 * MultiBlendController with a starting weight of 0. On each Update, all controllers and
 * collections advance, one controller is chosen from the current animation's collection, and the
 * blend moves toward it. Death is sticky: once it is current, BlendTo requests are ignored until
 * Reset. Death clips stay frozen until Death is current, and they hold their last frame once their
 * end event fires. Clips must be added with AddBodyAnimation before Reset or Update, because both
 * index the dictionary directly.
 */
using System;
using System.Collections.Generic;
using SyroZo.ContentObjects.AnimationPipeline;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    class BodyAnimationController : IAnimationController, IMultiBlendController
    {
        #region Attributes

        /// <summary>
        /// Holds every controller added through AddBodyAnimation, together with its blend weight.
        /// Bone queries are answered from this blend.
        /// </summary>
        private MultiBlendController blendController = new MultiBlendController();
        /// <summary>
        /// A key is present only once at least one clip has been added for that animation.
        /// </summary>
        private Dictionary<BodyAnimations, AnimationCollection> bodyAnimations = new Dictionary<BodyAnimations,AnimationCollection>();
        /// <summary>
        /// The current animation, which Update blends toward. It holds the enum's default value
        /// until Reset or BlendTo sets it.
        /// </summary>
        private BodyAnimations bodyAnimation;
        /// <summary>
        /// Update passes this value both to the collection's GetRandom and to the blend.
        /// </summary>
        private float blendDuration;

        /// <summary>
        /// Set by the death clip's end event and cleared only by Reset. While it is true, Update
        /// stops blending.
        /// </summary>
        private Boolean deathAnimationEnded;

        #endregion

        #region Constructors

        public BodyAnimationController()
        {
        }

        #endregion

        #region Operations

        /// <summary>
        /// The first clip for an animation creates its collection and subscribes the ending
        /// handler. Later clips join that same collection, so the handler is attached once per
        /// collection.
        /// </summary>
        internal void AddBodyAnimation(BodyAnimations bodyAnimation, AnimationInfo animationInfo)
        {
            AnimationCollection collection=null;
            if (bodyAnimations.TryGetValue(bodyAnimation, out collection)==false)
            {
                collection = new AnimationCollection();
                collection.CurrentAnimationEnding += OnCurrentAnimationEnding;
                bodyAnimations[bodyAnimation] = collection;
            }

			InterpolationController controller = new InterpolationController(animationInfo, InterpolationMethod.Cubic);
			// IsLoopableAnimation throws for any value it does not list, so adding a clip for an
			// unlisted animation fails here.
			controller.IsLooping = this.IsLoopableAnimation(bodyAnimation);
            collection.AddAnimation(controller);
            this.blendController.ControllerWeightDictionary.Add(controller, 0);

            if (bodyAnimation == BodyAnimations.Death)
            {
                controller.AnimationEnded += OnDeathAnimationEnded;
                // Death clips start paused. Update sets the collection's speed to 1 once Death
                // becomes current.
                controller.SpeedFactor = 0;
            }
        }

        /// <summary>
        /// Returns a new list, which is empty when no clip exists for the animation. Changing the
        /// list does not change the collection.
        /// </summary>
        public List<AnimationController> GetAnimationControllers(BodyAnimations bodyAnimation)
        {
            List<AnimationController> controllers = new List<AnimationController>();
            if (this.bodyAnimations.ContainsKey(bodyAnimation)==false)
                return controllers;

            foreach (AnimationController controller in this.bodyAnimations[bodyAnimation])
            {
                controllers.Add(controller);
            }
            return controllers;
        }

        public void ResetAnimationPosition(BodyAnimations bodyAnimation)
        {
            // The dictionary indexer throws KeyNotFoundException for an animation that has no
            // clips.
            foreach (AnimationController controller in this.bodyAnimations[bodyAnimation])
            {
                controller.ElapsedTimeInSeconds = 0;
            }
        }

        public void BlendTo(BodyAnimations bodyAnimation, float blendDuration)
        {
            // Once Death is current, later blend requests are ignored until Reset.
            if (this.bodyAnimation == BodyAnimations.Death)
                return;

            this.bodyAnimation = bodyAnimation;
            this.blendDuration = blendDuration;
        }

        internal void Reset()
        {
            this.bodyAnimation = BodyAnimations.Stand;
            this.deathAnimationEnded = false;
            // Needs at least one Stand clip. The blend is given a zero duration and zero elapsed
            // time.
            IAnimationController controller = this.bodyAnimations[this.bodyAnimation].GetRandom(0);
            this.blendController.BlendTo(controller, 0, 0); ;
        }

        #endregion

        #region Properties

        public BodyAnimations CurrentBodyAnimation
        {
            get { return this.bodyAnimation; }
        }

        public Boolean DeathAnimationEnded
        {
            get { return this.deathAnimationEnded; }
        }

        public Boolean CanCrouch
        {
            get
            {
                // Crouching needs clips for all three phases: start, loop and end.
                if (this.bodyAnimations.ContainsKey(BodyAnimations.CrouchStart)==false
                    || this.bodyAnimations.ContainsKey(BodyAnimations.Crouch) == false
                    || this.bodyAnimations.ContainsKey(BodyAnimations.CrouchEnd) == false)
                {
                    return false;
                }
                return true;
            }
        }

        #endregion

        #region BlendController Entries

        public void Update(float elapsedTime)
        {
            // Paused death clips start running on the first Update after Death becomes current.
            if (this.CurrentBodyAnimation == BodyAnimations.Death)
                this.bodyAnimations[BodyAnimations.Death].SpeedFactor = 1;

            // Every controller comes from AddBodyAnimation, which adds only
            // InterpolationController instances, so the cast finds each one.
            for (int i = 0; i < this.blendController.Controllers.Count; ++i)
            {
                InterpolationController controller = this.blendController.Controllers[i] as InterpolationController;
                controller.Update(elapsedTime);
            }
            foreach (KeyValuePair<BodyAnimations, AnimationCollection> pair in this.bodyAnimations)
            {
                pair.Value.Update(elapsedTime);
            }
            // The current animation must have clips, or the indexer throws.
            AnimationController animation = this.bodyAnimations[this.bodyAnimation].GetRandom(this.blendDuration);
            // After the death clip ends, the chosen controller is pinned to its final time and
            // blending is skipped, so the pose holds.
            if (this.deathAnimationEnded)
            {
                animation.SpeedFactor = 0;
                animation.ElapsedTime = animation.Duration;
                return;
            }
            this.blendController.BlendTo(animation, this.blendDuration, elapsedTime);
        }

        public event EventHandler AnimationTracksChanged;
        private void RaiseAnimationTracksChanged()
        {
            if (this.AnimationTracksChanged != null)
            {
                this.AnimationTracksChanged(this, EventArgs.Empty);
            }
        }
        public Boolean ContainsAnimationTrack(BonePose pose)
        {
            return this.blendController.ContainsAnimationTrack(pose);
        }
        public Matrix GetBoneCurrentTransform(BonePose pose)
        {
            return this.blendController.GetBoneCurrentTransform(pose);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Pauses the whole death collection at the moment its clip reports that it has ended.
        /// </summary>
        private void OnDeathAnimationEnded(object sender, EventArgs e)
        {
            this.deathAnimationEnded = true;
            this.bodyAnimations[BodyAnimations.Death].SpeedFactor = 0;
        }

        /// <summary>
        /// Collections for animations that are not current also raise ending events. Only the
        /// current animation's collection is forwarded to listeners.
        /// </summary>
        private void OnCurrentAnimationEnding(object sender, AnimationIsEndingEventArgs e)
        {
            AnimationCollection collection = sender as AnimationCollection;
            if (this.bodyAnimations[bodyAnimation] == collection)
            {
                this.RaiseCurrnetAnimationEnding();
            }
        }

        public event EventHandler CurrnetAnimationEnding;
        private void RaiseCurrnetAnimationEnding()
        {
            if (this.CurrnetAnimationEnding != null)
            {
                this.CurrnetAnimationEnding(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fixes which animations loop. Any BodyAnimations value missing from both lists throws, so
        /// a new value must be added here before clips for it are loaded.
        /// </summary>
        private Boolean IsLoopableAnimation(BodyAnimations bodyAnimation)
        {
            switch (bodyAnimation)
            {
                case BodyAnimations.Stand: case BodyAnimations.Walk:
                case BodyAnimations.WalkStealth: case BodyAnimations.Run: case BodyAnimations.TurnToLeft: case BodyAnimations.TurnToRight:
                case BodyAnimations.InMidAir: case BodyAnimations.Crouch: case BodyAnimations.Push: case BodyAnimations.Talk:
                    return true;
                case BodyAnimations.JumpStart: case BodyAnimations.JumpEnd: case BodyAnimations.CrouchStart: case BodyAnimations.CrouchEnd:
                case BodyAnimations.PickUpLow: case BodyAnimations.PickUpMiddle: case BodyAnimations.PickUpMiddleHigh: case BodyAnimations.PickUpHigh:
                case BodyAnimations.Throw: case BodyAnimations.Death:
                    return false;
                default:
                    throw new ApplicationException("Invalid body animation.");
            }
        }


        #endregion

        #region IMultiBlendController Entries

        /// <summary>
        /// Explicit interface member that exposes the inner blend controller's weight table.
        /// </summary>
        IDictionary<IAnimationController, float> IMultiBlendController.ControllerWeightDictionary
        { get { return this.blendController.ControllerWeightDictionary; } }

        public IList<IAnimationController> Controllers
        { get { return this.blendController.Controllers; } }

        public float this[IAnimationController controller]
        { get { return this.blendController[controller]; } }

        #endregion
    }
}
