namespace Tools.ContentObjects.GameScenesPipeline
{
    /// <summary>
    /// The music of a scene.
    /// </summary>
    public class SceneMusicalProperties
    {
        /// <summary>
        /// Gets or sets the cue name of the music; empty for none.
        /// </summary>
        public string MusicName { get; set; }
    }
}
