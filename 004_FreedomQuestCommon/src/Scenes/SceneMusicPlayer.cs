/*
 * Keeps a scene's music playing in a loop with pauses between plays. While no cue is held and the
 * scene names a music cue, a countdown runs down, and the cue is started once it reaches zero.
 * When the held cue stops or is disposed, the reference is dropped and the countdown restarts, so
 * the track plays again after a gap. A paused cue is resumed.
 */
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Services;
using Microsoft.Xna.Framework.Audio;

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// Plays a scene's music.
    /// </summary>
    internal class SceneMusicPlayer
    {
        Scene scene;
        AudioServices audioServices;
        Cue sceneMusicCue;
        /// <summary>
        /// Starts at zero, so the first play begins on the first Update that finds a music cue
        /// name.
        /// </summary>
        float timeBeforePlayingNextTrack = 0;

        public SceneMusicPlayer(Scene scene, AudioServices audioServices)
        {
            this.scene = scene;
            this.audioServices = audioServices;
        }

        public void Update(float elapsedTime)
        {
            if (sceneMusicCue == null && !string.IsNullOrEmpty(scene.GeneralProperties.MusicCueName))
            {
                timeBeforePlayingNextTrack -= elapsedTime;
                if (timeBeforePlayingNextTrack <= 0)
                {
                    sceneMusicCue = audioServices.AudioManager.PlayCue(scene.GeneralProperties.MusicCueName);
                }
            }

            if (sceneMusicCue != null)
            {
                if (sceneMusicCue.IsDisposed || sceneMusicCue.IsStopped)
                {
                    sceneMusicCue = null;
                    // Sets a gap of 5 units of elapsedTime before the same cue is started again.
                    timeBeforePlayingNextTrack = 5;
                }
                else if (sceneMusicCue.IsPaused)
                {
                    // The cue is resumed on the next Update after it is seen paused, so a pause
                    // set elsewhere lasts at most one update.
                    sceneMusicCue.Resume();
                }
            }
        }
    }
}
