/*
 * Exposes an animation controller to the variable debug display: the label is the name of the
 * animation it plays and the value is its elapsed playback time in seconds, both read fresh on
 * every access.
 */
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.DebugDrawers;

namespace FreedomQuest.Episode101
{
    class AnimationControllerVariableDebugDataProvider : IVariableDebugDataProvider
    {
        AnimationController animationController;

        public AnimationControllerVariableDebugDataProvider(AnimationController animationController)
        {
            this.animationController = animationController;
        }

        #region IVariableDebugDataProvider Members
        
        public string Name
        {
            get { return this.animationController.AnimationSource.Name; }
        }

        public float Value
        {
            get { return this.animationController.ElapsedTimeInSeconds; }
        }

        #endregion
    }
}
