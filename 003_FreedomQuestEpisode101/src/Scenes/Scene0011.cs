namespace FreedomQuest.Episode101.Scenes
{
    /// <summary>
    /// A scene with no episode-specific behaviour: it runs on what BaseScene gives every scene
    /// (entries, artwork pickups, bloom reset).
    /// </summary>
    class Scene0011 : BaseScene
    {
        public Scene0011(string sceneId)
            : base(sceneId)
        {
        }
    }
}
