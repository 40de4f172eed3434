namespace Tools.GameTypes.Story.StoryActions
{
    /// <summary>
    /// A scripted animation of the objects of a scene.
    /// </summary>
    public class CutSceneProperties : StoryActionProperties
    {
        /// <summary>
        /// Gets or sets whether the player can skip the cut scene.
        /// </summary>
        public bool CanBeSkipped { get; set; }

        /// <summary>
        /// Gets or sets the name of the model animation the cut scene plays.
        /// </summary>
        public string CutSceneAnimationId { get; set; }

        /// <summary>
        /// Gets or sets the name of the animation that holds the pose the cut scene ends in.
        /// </summary>
        public string CutSceneFinalStateAnimationId { get; set; }
    }
}
