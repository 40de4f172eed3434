// Stand-in for XNA 3.1: AudioCategory, a named group of cues that is paused, resumed or stopped together.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>
    /// A category of the engine: its volume is stored there; Pause, Resume and Stop act on its playing cues
    /// (which cues are in it: see <see cref="AudioEngine.CuesOf"/>).
    /// </summary>
    public struct AudioCategory
    {
        private readonly AudioEngine engine;

        internal AudioCategory(AudioEngine engine, string name)
        {
            this.engine = engine;
            Name = name;
        }

        public string Name { get; private set; }

        public void SetVolume(float volume) { engine.CategoryVolumes[Name] = volume; }

        public void Pause()
        {
            foreach (Cue cue in engine.CuesOf(Name))
                cue.Pause();
        }

        public void Resume()
        {
            foreach (Cue cue in engine.CuesOf(Name))
                cue.Resume();
        }

        public void Stop(AudioStopOptions options)
        {
            foreach (Cue cue in engine.CuesOf(Name))
                cue.Stop(options);
        }
    }
}
