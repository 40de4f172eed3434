/*
 * Wraps one engine audio category, found by the name of its enum member, and fades its volume in
 * or out over time. Pause and Resume only flip the fade direction. Each Update then moves the
 * current level toward zero or toward the set volume, sends the level times the master volume to
 * the engine, and pauses the engine category while the level is zero and resumes it otherwise.
 * Stop halts the category's sounds at once, without fading.
 */
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

using FreedomQuest.Common.Configuration;

namespace FreedomQuest.Common.Services
{
    public class AudioCategory
    {
        private AudioServices audioServices;

        private AudioCategories category;
        private string categoryName;

        private float volume = 1;
        /// <summary>
        /// A value of +1 fades in and -1 fades out; Update multiplies it by elapsed seconds, so a
        /// fade from level 1 to 0 takes one second.
        /// </summary>
        private float fadeDirection = 1;
        private float currentVolume = 1;

        public AudioCategory(AudioServices audioServices, AudioCategories category)
        {
            this.audioServices = audioServices;
            this.category = category;
            this.categoryName = category.ToString();
        }
        public void SetVolume(float volume)
        {
            this.volume = volume;            
        }
        
        public void Pause()
        {
            fadeDirection = -1;
        }
        public void Resume()
        {            
            fadeDirection = 1;
        }
        public void Stop()
        {
            audioServices.AudioManager.AudioEngine.GetCategory(categoryName).Stop(AudioStopOptions.AsAuthored);
        }

        #region Update

        internal void Update(float elapsedTime)
        {
            currentVolume += elapsedTime * fadeDirection;
            // SetVolume only moves this cap. Lowering it below the current level takes effect on
            // the next Update, while raising it lets the level climb at one unit per second: with
            // volume 0.6, a resume from 0 reaches 0.6 after 0.6 s.
            if (currentVolume > volume)
            {
                currentVolume = volume;
            }
            if (currentVolume < 0)
            {
                currentVolume = 0;
            }

            Microsoft.Xna.Framework.Audio.AudioCategory audioCategory = audioServices.AudioManager.AudioEngine.GetCategory(categoryName);
            audioCategory.SetVolume(currentVolume * this.audioServices.MasterVolume);
            if (currentVolume == 0)
            {
                Microsoft.Xna.Framework.Audio.AudioCategory category = audioServices.AudioManager.AudioEngine.GetCategory(categoryName);
                category.Pause();
            }
            else
            {
                audioServices.AudioManager.AudioEngine.GetCategory(categoryName).Resume();
            }
        }

        #endregion
    }
}
