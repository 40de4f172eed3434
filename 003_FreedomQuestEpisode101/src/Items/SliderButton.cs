/*
 * Item that plays a fan sound and runs its animation once each time it is used. The constructor
 * freezes the animation on its first frame, with speed 0, time 0 and looping off. Use plays the
 * sound, rewinds to 0 and sets speed to 1, so the clip plays through once and then stops. Each
 * update moves the sound emitter to the item's world translation before the base update.
 */
using Microsoft.Xna.Framework;
using SyroZo.Audio;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.GraphicalUI;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Services;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Items
{
    class SliderButton : FreedomQuest.Common.Items.Item
    {
        #region Fields
        SimpleAudioEmitter audioEmitter;

        SoundCue usageSound;

        AnimationController animationController;
        #endregion

        #region Constructor
        public SliderButton(GameObjectData data, GameServices gameServices) 
            : base(data, gameServices)
        {
            audioEmitter = new SimpleAudioEmitter();
            usageSound = new SoundCue("Effects - Fan", audioEmitter, gameServices.AudioServices);
            usageSound.Volume = 1.0f;

            // Requires the current animation to be an AnimationController; with any other type the
            // cast yields null and the next line throws.
            animationController = CurrentAnimation as AnimationController;
            animationController.IsLooping = false;
            animationController.SpeedFactor = 0.0;
            animationController.ElapsedTimeInSeconds = 0.0f;
        }
        #endregion

        #region Public Methods

        public void Use()
        {
            usageSound.Play();

            animationController.ElapsedTimeInSeconds = 0.0f;
            animationController.SpeedFactor = 1.0;
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(float elapsedTime)
        {
            // Audio emitter.
            audioEmitter.Position = WorldTransformation.Translation;

            base.OnUpdate(elapsedTime);
        }

        #endregion
    }
}
