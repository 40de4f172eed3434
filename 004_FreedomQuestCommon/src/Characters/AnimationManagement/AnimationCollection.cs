namespace FreedomQuest.Common.Characters.AnimationManagement
{
    using System;
    using System.Collections.Generic;
    using SyroZo.ContentObjects.AnimationPipeline;

    /// <summary>
    /// A colleciton of animations from which we can randomly retrieve one.
    /// </summary>
    internal class AnimationCollection : IEnumerable<AnimationController>
    {
        /// <summary>
        /// Gets or sets the speed factor of the animations contained in the collection.
        /// </summary>
        public float SpeedFactor
        {
            get
            {
                return speedFactor;
            }
            set
            {
                // The factor is also pushed to every animation already added. Animations added
                // later keep their own speed until this is set again.
                speedFactor = value;
                foreach (AnimationController item in animations)
                {
                    item.SpeedFactor = speedFactor;
                }
            }
        }
        
        /// <summary>
        /// Adds an animation to the collection.
        /// </summary>
        /// <param name="animation">
        /// The animation to be added.
        /// </param>
        public void AddAnimation(AnimationController animation)
        {
            // The ended handler is subscribed and never removed, so the collection stays attached
            // to each animation.
            this.animations.Add(animation);
            
            // Get notified whenever the animation ends.
            animation.AnimationEnded += OnAnimationEnded;
        }

        /// <summary>
        /// Gets a random animation in the collection. This method will return the same 
        /// value unless the <see cref="AnimationController.AnimationEnded"/> event has been raised.
        /// </summary>
        /// <returns>
        /// One of the animations in the collection.
        /// </returns>
        public AnimationController GetRandom(float blendDuration)
        {
            // A new animation is picked only after the last one ended and was cleared. Until then
            // the same one is returned.
            if (currentAnimation == null)
            {
                this.RandomizeCurrentAnimation();
            }

            // The blend duration of the latest call decides when Update raises the ending event.
            this.blendDuration = blendDuration;
            return this.currentAnimation;
        }

        /// <summary>
        /// Updates the state of the collection.
        /// </summary>
        /// <param name="elapsedTime">
        /// The amount of time that has passed since the last call to this method.
        /// </param>
        public void Update(float elapsedTime)
        {
            // An empty collection, or one whose animation has just ended, does nothing.
            if (currentAnimation == null)
            {
                return;
            }

            // The ending is signalled early, once the remaining time fits inside the blend. For
            // example, with a 3 s clip at 2.7 s and a blend of 0.5 s, 0.3 s remain, so the event
            // is raised.
            if (currentAnimation.DurationInSeconds - currentAnimation.ElapsedTimeInSeconds <= blendDuration)
            {
                this.RaiseCurrentAnimationEnding(currentAnimation);
            }
        }

        /// <summary>
        /// Specifies an event to be raised whenever the current animation is ending.
        /// </summary>
        /// <remarks>
        /// Whenever this event is raised, a call to <see cref="GetRandom"/> is safe since the collection
        /// will randomize a new animation.
        /// </remarks>
        public event EventHandler<AnimationIsEndingEventArgs> CurrentAnimationEnding;

        /// <summary>
        /// Raises the <see cref="CurrentAnimationEnding"/> event.
        /// </summary>
        /// <param name="endingAnimation">
        /// The animation that is ending.
        /// </param>
        private void RaiseCurrentAnimationEnding(AnimationController endingAnimation)
        {
            // If the ending animation is looping, then do not call the ending event.
            if (endingEventRaised || endingAnimation.IsLooping)
            {
                // Looping clips never raise the ending event, and the flag limits the event to
                // once per chosen animation.
                return;
            }

            if (CurrentAnimationEnding != null)
            {
                // The subscriber may call GetRandom here, which still returns this animation
                // because it has not ended yet.
                this.CurrentAnimationEnding(this, new AnimationIsEndingEventArgs(endingAnimation));
            }

            endingEventRaised = true;
        }

        /// <summary>
        /// Randomizes a current animation from animations in the collection.
        /// </summary>
        private void RandomizeCurrentAnimation()
        {
            if (animations.Count > 0)
            {
                if (animations.Count > 1)
                {
                    /*
                     * Checking if there is more than one random animation and the previously selected one has been selected twice.
                    */
                    if (twoSameAnimation == false)
                    {
                        // Picks are uniform and may repeat the previous animation, but only once
                        // in a row.
                        int animationRank = randomizer.Next(animations.Count);
                        AnimationController newRandom = animations[animationRank];

                        // Check if the last new random is equal to the previous one.
                        if (ReferenceEquals(previousAnimation, newRandom))
                        {
                            // After one repeat, the next pick is forced to be different.
                            twoSameAnimation = true;
                        }

                        currentAnimation = newRandom;
                    }
                    else
                    {
                        /*
                         * Getting a random of more than two from the current list and making sure that its not the previous one 
                        */
                        AnimationController newRandom = previousAnimation;

                        // With two or more animations this loop ends, because at least one entry
                        // differs from the previous animation.
                        while (ReferenceEquals(newRandom, previousAnimation))
                        {
                            int animationRank = randomizer.Next(animations.Count);
                            newRandom = animations[animationRank];
                        }

                        currentAnimation = newRandom;

                        twoSameAnimation = false;
                    }
                }
                else
                {
                    // If there is only one animation, we can't really randomize that.
                    currentAnimation = animations[0];
                }

                /*
                 * Reset the current animation if its not a looping animation.
                */
                if (currentAnimation.IsLooping == false)
                {
                    // Non-looping clips restart from the beginning. Looping clips keep their
                    // phase.
                    currentAnimation.ElapsedTimeInSeconds = 0;
                }

                // The flag is re-armed so the new animation can raise its own ending event.
                endingEventRaised = false;
            }
            else
            {
                currentAnimation = null;
            }
        }

        /// <summary>
        /// The selected random animation.
        /// </summary>
        private AnimationController currentAnimation;

        /// <summary>
        /// Specifies the time in seconds in which the next animation must be blended with the
        /// last one so that we can have a smooth transition between two consecutive 
        /// random animations in the game.
        /// </summary>
        private float blendDuration;

        /// <summary>
        /// If <c>true</c>, then <see cref="AnimationCollection.CurrentAnimationEnding"/> has already been
        /// raised for the current random animation.
        /// </summary>
        private bool endingEventRaised;

        /// <summary>
        /// Gets called whenever one of the animations in the collection has ended.
        /// </summary>
        private void OnAnimationEnded(object sender, EventArgs e)
        {
            /*
             * If the animation that has raised the ended event is actually the current random animation, then 
             * we need to process it.
            */
            AnimationController movingAnimation = sender as AnimationController;
            // Ended events from animations that are not current are ignored.
            if (object.ReferenceEquals(this.currentAnimation, movingAnimation))
            {
                // The event is raised before clearing, so handlers still see a current animation.
                // The next GetRandom then picks a new one.
                this.RaiseCurrentAnimationEnding(currentAnimation);

                this.previousAnimation = this.currentAnimation;
                this.currentAnimation = null;
            }
        }

        /// <summary>
        /// All the animations in the collection.
        /// </summary>
        private List<AnimationController> animations = new List<AnimationController>();

        /// <summary>
        /// Described the current speed of the animations.
        /// </summary>
        private float speedFactor;

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        public IEnumerator<AnimationController> GetEnumerator()
        {
            // Return the enumerator.
            return animations.GetEnumerator();
        }
        
        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return animations.GetEnumerator();
        }
        
        /// <summary>
        /// This is true when the last pick repeated the one before it, and it forces the next pick
        /// to differ.
        /// </summary>
        private bool twoSameAnimation;
        
        /// <summary>
        /// Holds the last animation which selected.
        /// </summary>
        private AnimationController previousAnimation;
        
        /// <summary>
        /// Randomizer controller.
        /// </summary>
        private Random randomizer = new Random();
    }
}
