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
        internal readonly HashSet<string> PausedCategories = new HashSet<string>();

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

        public void Dispose() { }

        internal void Add(Cue cue)
        {
            if (!playingCues.Contains(cue))
                playingCues.Add(cue);
        }
    }
}
