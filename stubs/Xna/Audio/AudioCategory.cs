// Stand-in for XNA 3.1: AudioCategory, a named group of sounds whose volume and pause state the engine keeps.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>A category of the engine: its volume and pause state are stored there (cues are not grouped).</summary>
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
        public void Pause() { engine.PausedCategories.Add(Name); }
        public void Resume() { engine.PausedCategories.Remove(Name); }
        /// <summary>Does nothing: cues are not grouped by category in the stand-in.</summary>
        public void Stop(AudioStopOptions options) { }
    }
}
