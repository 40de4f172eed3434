// Stand-in for XNA 3.1: Cue, one playing of a sound. No sound is heard; the play state is kept.
using System;

namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A sound's play state: prepared, then playing until stopped; its category's Pause pauses it, and Resume
    /// (its own or the category's) takes it up again.
    /// With no sound data its length is unknown, so a played cue ends by itself after
    /// <see cref="NominalLength"/> engine updates of playing; Stop(AsAuthored) stops at the next engine update.
    /// </summary>
    public sealed class Cue : IDisposable
    {
        /// <summary>Engine updates a cue plays before it ends by itself: three seconds at 60 updates a second.</summary>
        internal const int NominalLength = 180;

        private readonly AudioEngine engine;
        private int playedUpdates;

        internal Cue(AudioEngine engine, string name)
        {
            this.engine = engine;
            Name = name;
            IsPrepared = true;
        }

        /// <summary>The cue name the sound bank was asked for; the engine finds the cue's category by it.</summary>
        internal string Name { get; private set; }

        public bool IsPrepared { get; private set; }
        public bool IsPlaying { get; private set; }
        public bool IsPaused { get; private set; }
        public bool IsStopping { get; private set; }
        public bool IsStopped { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Play()
        {
            if (!IsPrepared)
                return;
            IsPrepared = false;
            IsPlaying = true;
            engine.Add(this);
        }

        public void Resume()
        {
            if (!IsPaused)
                return;
            IsPaused = false;
            IsPlaying = true;
        }

        /// <summary>Called by the cue's category: a paused cue does not play on, and Stop ends it at once.</summary>
        internal void Pause()
        {
            if (!IsPlaying)
                return;
            IsPlaying = false;
            IsPaused = true;
        }

        public void Stop(AudioStopOptions options)
        {
            if (IsStopped)
                return;
            if (options == AudioStopOptions.Immediate || !IsPlaying)
                End();
            else
                IsStopping = true;
        }

        public void Apply3D(AudioListener listener, AudioEmitter emitter) { }

        /// <summary>Not kept: no sound is shaped by it.</summary>
        public void SetVariable(string name, float value) { }

        public void Dispose()
        {
            End();
            IsDisposed = true;
        }

        /// <summary>One engine update: a stopping cue stops; a playing one ends after its nominal length.</summary>
        internal void Advance()
        {
            if (IsStopping || (IsPlaying && ++playedUpdates >= NominalLength))
                End();
        }

        private void End()
        {
            IsPrepared = IsPlaying = IsPaused = IsStopping = false;
            IsStopped = true;
        }
    }
}
