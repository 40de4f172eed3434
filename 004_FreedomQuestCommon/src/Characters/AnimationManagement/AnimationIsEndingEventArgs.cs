using System;
using SyroZo.ContentObjects.AnimationPipeline;

namespace FreedomQuest.Common.Characters.AnimationManagement
{
    /// <summary>
    /// Event data for the AnimationIsEnding event.
    /// </summary>
    class AnimationIsEndingEventArgs : EventArgs
    {
        /// <summary>
        /// The controller whose animation is reaching its end, passed to handlers of the
        /// AnimationIsEnding event.
        /// </summary>
        AnimationController endingAnimation;

        /// <summary>
        /// Initializes an instance of AnimationIsEndingEventArgs
        /// </summary>
        /// <param name="endingAnimation">Tha animation controller which is ending</param>
        internal AnimationIsEndingEventArgs(AnimationController endingAnimation)
        {
            this.endingAnimation = endingAnimation;
        }

        /// <summary>
        /// The animation controller which is ending
        /// </summary>
        public AnimationController EndingAnimation
        {
            get { return endingAnimation; }
        }
    }
}
