namespace FreedomQuest.Common.Logic
{
    /// <summary>
    /// Describes the states the game can be in.
    /// </summary>
    public enum GameStates
    {
        /// <summary>
        /// Scene lifecycle phases; Playing is the only state that is not a transition.
        /// </summary>
        None,
        LoadingNewScene,
        EnteringNewScene,
        Playing,
        ExitingCurrentScene
    }
}
