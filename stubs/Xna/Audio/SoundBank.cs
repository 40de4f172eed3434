// Stand-in for XNA 3.1: SoundBank, the cues of the engine.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>Hands out a fresh cue for any name; the bank file is not read.</summary>
    public class SoundBank : IDisposable
    {
        private readonly AudioEngine audioEngine;

        public SoundBank(AudioEngine audioEngine, string filename) { this.audioEngine = audioEngine; }

        public Cue GetCue(string name) { return new Cue(audioEngine, name); }

        public void Dispose() { }
    }
}
