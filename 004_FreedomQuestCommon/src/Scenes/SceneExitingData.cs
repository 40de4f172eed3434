using System.Collections.Generic;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.UI;

namespace FreedomQuest.Common.Scenes
{
    /// <summary>
    /// Defines the data for the currently being rendered scene as it exits the screen.
    /// </summary>
    public class SceneExitingData
    {
        // The total amount of time coloring the scene.
        const float timeInExitMode = 1;
        /// <summary>
        /// Seconds spent in the entering state before ShouldStartPlaying becomes true.
        /// </summary>
        const float timeInEnterMode = 1;

        /// <summary>
        /// Creates a new instance of the scene exit process.
        /// </summary>
        public SceneExitingData(string exitingSceneId)
        {
            this.exitingSceneId = exitingSceneId;
        }

        /// <summary>
        /// Gets the ID of the scene this data is related to.
        /// </summary>
        public string ExitingSceneId
        {
            get
            {
                return exitingSceneId;
            }
        }

        /// <summary>
        /// Gets the list of characters who are in the process of exiting the Scene.
        /// </summary>
        public List<Character> CharactersExitingTheScene
        {
            get
            {
                return charactersExitingTheScene;
            }
        }

        /// <summary>
        /// Gets or sets the entry node that should be used as the character's entry point.
        /// </summary>
        public SceneEntryNode UsedSceneEntryProperties
        {
            get
            {
                return usedSceneEntryProperties;
            }
            set
            {
                this.usedSceneEntryProperties = value;
            }
        }

        /// <summary>
        /// Gets or sets whether the game has ended.
        /// </summary>
        public bool GameEnded
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the game ended form that is playing.
        /// </summary>
        public GameEndedForm GameEndedForm
        {
            get;
            set;
        }

        #region Update & Game State
        /// <summary>
        /// Updates us.
        /// </summary>
        /// <param name="elapsedTime"></param>
        internal void Update(float elapsedTime, GameStates currentGameState)
        {
            // The timer restarts whenever the state changes, so the timer always measures how long
            // the current state has lasted. On the first update after a change it reads 0 and not
            // the elapsed time.
            if (currentGameState != previousGameState)
            {
                time = 0;
            }
            else
            {
                time += elapsedTime;
            }

            // Every case breaks without doing anything; the timing above is the only effect of
            // this method.
            switch (currentGameState)
            {
                case GameStates.None:
                case GameStates.LoadingNewScene:
                case GameStates.EnteringNewScene:
                case GameStates.Playing:
                case GameStates.ExitingCurrentScene: break;
            }

            // This must come last so the comparison above sees the state from the previous call.
            previousGameState = currentGameState;
        }

        internal bool ShouldDisposeOfPreviousScene
        {
            get
            {
                // True once the exiting state has lasted at least one second, for example after
                // about 60 updates of 1/60 s.
                return (previousGameState == GameStates.ExitingCurrentScene && time >= timeInExitMode);
            }
        }

        internal bool ShouldStartPlaying
        {
            get
            {
                // This is read from the last state passed to Update, so it reflects the previous
                // call and not a newer state.
                return (previousGameState == GameStates.EnteringNewScene && time >= timeInEnterMode);
            }
        }
        #endregion

        #region Data Members
        string exitingSceneId;
        List<Character> charactersExitingTheScene = new List<Character>();
        float time;
        SceneEntryNode usedSceneEntryProperties;
        GameStates previousGameState;
        #endregion
    }
}
