// Stand-in for XNA 3.1: AudioEngine, the sound engine. There is no sound device: it only keeps state.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>Advances the playing cues on each Update and keeps the category settings.</summary>
    public class AudioEngine : IDisposable
    {
        private readonly List<Cue> playingCues = new List<Cue>();
        internal readonly Dictionary<string, float> CategoryVolumes = new Dictionary<string, float>();

        /// <summary>The settings file is not read.</summary>
        public AudioEngine(string settingsFile) { }

        /// <summary>Moves every playing cue one step on and drops the cues that have stopped.</summary>
        public void Update()
        {
            foreach (Cue cue in playingCues)
                cue.Advance();
            playingCues.RemoveAll(cue => cue.IsStopped || cue.IsDisposed);
        }

        public AudioCategory GetCategory(string name) { return new AudioCategory(this, name); }

        /// <summary>
        /// The playing or paused cues of a category. The sound bank that says which category a cue is in is not
        /// read, so a cue is in the category its name begins with: "Music - Menu" in "Music", "Effects - Fan" in
        /// "Effect", "UI - Menu 1" in "UI"; a cue whose name begins with no category's name is in none.
        /// </summary>
        internal List<Cue> CuesOf(string category)
        {
            return playingCues.FindAll(cue => cue.Name.StartsWith(category, StringComparison.Ordinal));
        }

        public void Dispose() { }

        internal void Add(Cue cue)
        {
            if (!playingCues.Contains(cue))
                playingCues.Add(cue);
        }
    }
}
