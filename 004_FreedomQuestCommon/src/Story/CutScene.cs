using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.ContentObjects.AnimationPipeline;
using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Common.CameraDirecting;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Logic;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// Plays one cut-scene as a timeline: fade out, blackout, animation, then fade back in. Update
    /// must be called every frame until Finished is true.
    /// </summary>
    class CutScene
    {
        #region Fields

        private const float fadeDuration2 = 0.25f;
        private const float fadeBlackOutDuration2 = 0.25f;
        private Scene scene;
        private CameraDirector cameraDirector;
        private List<InterpolationController> aniamtionControllers = new List<InterpolationController>();
        private List<GameObject> objects;
        private Dictionary<Character, Matrix> characterPositions = new Dictionary<Character, Matrix>();
        private float time;
        private bool started;
        private bool raisedEnded;
        private bool previousActionWasCutScene;
        private bool finished;
        private CutSceneProperties cutSceneProperties;
        private StoryManager storyManager;
        private readonly float fadeDuration1 = 0.25f;
        private readonly float fadeblackOutDuration1 = 0.25f;
        private bool objectsExtracted;
        private bool hasSceneGameObjectAnimation;
        private bool animationControllerSet;
        private InterpolationController bestAnimationController;

        #endregion //Fields

        #region Constructors

        /// <summary>
        /// Reads the current scene and camera director once, so the cut-scene stays bound to the
        /// scene that was active when it was created.
        /// </summary>
        public CutScene(CutSceneProperties cutSceneProperties, StoryManager storyManager)
        {
            this.cutSceneProperties = cutSceneProperties;
            this.storyManager = storyManager;
            scene = storyManager.GameStateManager.CurrentScene;
            cameraDirector = storyManager.GameStateManager.CameraDirector;
            // When entering a new scene, both opening durations become zero, so the animation
            // starts on the first frame with no fade.
            if (storyManager.GameStateManager.CurrentGameState == GameStates.EnteringNewScene)
            {
                // skip fading when entering a new scene
                fadeDuration1 = 0f;
                fadeblackOutDuration1 = 0f;
            }
        }

        #endregion //Constructors

        #region Methods

        internal void Update(float elapsedTime)
        {
            if (finished)
                return;

            // Time is still zero only on the first Update. The fade-out is skipped when a previous
            // cut-scene left the screen black.
            if (time == 0 && !previousActionWasCutScene)
            {
                // fade to black smoothly
                cameraDirector.GameCamera.FadeOut(fadeDuration1);
            }
            time += elapsedTime;
            // Objects and controllers are set up once, during blackout, so the swap to cut-scene
            // poses is hidden by the black screen.
            if (time > fadeDuration1)
            {
                ExtractObjects();
                SetAnimationControllers(elapsedTime);
            }

            // With default values the fade back in starts at 0.5 seconds, after 0.25 s of fade-out
            // and 0.25 s of blackout.
            if (time > fadeDuration1 + fadeblackOutDuration1 && !started)
            {
                // fade to game smoothly after blackout duration is done
                started = true;
                cameraDirector.GameCamera.FadeIn(fadeDuration1);
                storyManager.RaiseCutSceneStarted(cutSceneProperties.Id);

                if (cutSceneProperties.CanBeSkipped)
                {
                    // enable the gui hint for skipping the cut-scene:
                    storyManager.CutSceneForm.Enabled = true;
                }
            }

            // Before start, bestAnimationController may still be null, so the timing checks below
            // must not run.
            if (!started)
                return;

            // The skip hint form is disabled by the user's skip action, so a disabled form while
            // running means the scene was skipped.
            if (cutSceneProperties.CanBeSkipped)
            {
                // check if user has skipped the cut-scene
                bool skipped = storyManager.CutSceneForm.Enabled == false;
                if (skipped)
                {
                    Stop();
                }
            }

            foreach (var animation in aniamtionControllers)
                animation.Update(elapsedTime);

            // The longest animation sets the length. For a 10 s animation with default fades, the
            // final fade-out starts at 10.25 - 0.25 - 0.25 = 9.75 s.
            if (time > bestAnimationController.DurationInSeconds + fadeDuration1 - fadeDuration2 - fadeBlackOutDuration2)
            {
                cameraDirector.GameCamera.FadeOut(fadeBlackOutDuration2);
            }

            // At 10.0 s in that example, the objects go back to their hold poses while the screen
            // is dark.
            if (time >= bestAnimationController.DurationInSeconds + fadeDuration1 - fadeDuration2)
                ResetAnimationConrollers();

            // Subtracting Epsilon lets an exact-boundary time count as finished.
            if (time >= bestAnimationController.DurationInSeconds + fadeDuration1 - Single.Epsilon)
            {
                // play the cut-scene final state animation if there's any:
                finished = true;
                storyManager.CutSceneForm.Enabled = false;
                // When another cut-scene follows, the screen stays black and that one skips its
                // own fade-out.
                if (!NextStoryActionIsCutScene)
                {
                    cameraDirector.GameCamera.FadeIn(fadeDuration2);
                }
                if (hasSceneGameObjectAnimation)
                    scene.LastCutSceneAnimationPlayed = cutSceneProperties.CutSceneFinalStateAnimationId;
                // The ended event is raised at most once, whether the cut-scene ends here or
                // through Stop.
                if (!raisedEnded)
                {
                    raisedEnded = true;
                    storyManager.RaiseCutSceneEnded(cutSceneProperties.Id);
                }
            }
        }

        /// <summary>
        /// Stop only moves time forward to the final fade-out point. The next Update then finishes
        /// the cut-scene normally.
        /// </summary>
        public void Stop()
        {
            if (finished)
                return;

            storyManager.CutSceneForm.Enabled = false;
            // Stopping before start raises the ended event at once. If Stop is called before any
            // controllers exist, bestAnimationController is null below.
            if (!started)
            {
                if (!raisedEnded)
                {
                    raisedEnded = true;
                    storyManager.RaiseCutSceneEnded(cutSceneProperties.Id);
                }
            }

            if (time < bestAnimationController.DurationInSeconds + fadeDuration1 - fadeDuration2 - fadeBlackOutDuration2 + Single.Epsilon)
            {
                time = bestAnimationController.DurationInSeconds + fadeDuration1 - fadeDuration2 - fadeBlackOutDuration2 + Single.Epsilon;
            }
            // the game will automatically finish the cut-scene, no more assignment necessary.
        }

        #endregion //Methods

        #region Properties

        internal bool PreviousActionWasCutScene
        {
            get { return previousActionWasCutScene; }
            set { previousActionWasCutScene = value; }
        }

        public bool Finished
        {
            get { return finished; }
        }

        public CutSceneProperties CutSceneProperties
        {
            get { return cutSceneProperties; }
        }

        private bool NextStoryActionIsCutScene
        {
            get { return NextActionProperties is CutSceneProperties; }
        }

        public StoryActionProperties NextActionProperties
        {
            get
            {
                // A null or empty id means no action follows.
                if (String.IsNullOrEmpty(cutSceneProperties.NextStoryActionId))
                    return null;

                return storyManager.GameStateManager.GameWorldState.StoryState.StoryActions[cutSceneProperties.NextStoryActionId];
            }
        }


        #endregion //Properties

        #region Helper Methods

        /// <summary>
        /// Gathers every scene object, item and character that has an animation with the
        /// cut-scene's id. Runs only once.
        /// </summary>
        private void ExtractObjects()
        {
            if (objectsExtracted)
                return;
            objectsExtracted = true;
            objects = new List<GameObject>();
            foreach (var sceneGameObject in scene.SceneGameObjects)
            {
                if (sceneGameObject.GraphicalObject.ModelSceneNode.Animations.ContainsKey(cutSceneProperties.CutSceneAnimationId))
                {
                    objects.Add(sceneGameObject);
                    // Only scene objects and items mark the scene's final state animation.
                    // Characters do not.
                    hasSceneGameObjectAnimation = true;
                }
            }

            foreach (var item in scene.Items)
            {
                // Items with no graphical object cannot be animated and are skipped.
                if (item.GraphicalObject == null)
                    continue;

                if (item.GraphicalObject.ModelSceneNode.Animations.ContainsKey(cutSceneProperties.CutSceneAnimationId))
                {
                    objects.Add(item);
                    hasSceneGameObjectAnimation = true;
                }
            }

            foreach (var character in scene.Characters)
            {
                if (character.GraphicalObject.ModelSceneNode.Animations.ContainsKey(cutSceneProperties.CutSceneAnimationId))
                {
                    objects.Add(character);
                }
            }

            // A cut-scene with no animated object cannot set its length, so this is treated as an
            // error.
            if (objects.Count == 0)
                throw new ApplicationException("There's no object in this scene that has an animation for this cut-scene.");
        }

        /// <summary>
        /// Creates one non-looping linear controller per object and keeps the longest as the
        /// timeline reference.
        /// </summary>
        private void SetAnimationControllers(float elapsedTime)
        {
            if (animationControllerSet)
                return;
            animationControllerSet = true;
            foreach (GameObject gameObject in objects)
            {
                InterpolationController interpolation = new InterpolationController(
                    gameObject.GraphicalObject.ModelSceneNode.Animations[cutSceneProperties.CutSceneAnimationId],
                    InterpolationMethod.Linear);

                interpolation.IsLooping = false;
                interpolation.SpeedFactor = 1;
                aniamtionControllers.Add(interpolation);

                if (bestAnimationController == null || bestAnimationController.DurationInSeconds < interpolation.DurationInSeconds)
                    bestAnimationController = interpolation;

                // Scene objects and items are driven directly through their bone poses. Characters
                // go through their animation manager instead.
                if (gameObject is SceneGameObject || gameObject is Item)
                {
                    foreach (BonePose bonePose in gameObject.GraphicalObject.ModelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = interpolation;
                    }
                }
                else if (gameObject is Character)
                {
                    Character character = gameObject as Character;
                    character.AnimationManager.CutSceneAnimation = interpolation;
                    // The character's world transform is saved so it can be restored later. The
                    // node is set to identity because the animation holds absolute placement.
                    characterPositions[character] = character.WorldTransformation;
                    character.GraphicalObject.ModelSceneNode.WorldTransformation = Matrix.Identity;
                }
                else
                {
                    throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
                }
            }
        }

        /// <summary>
        /// Ends the cut-scene animation for every object. Objects that have a final state animation
        /// switch to it; the others keep their last controller.
        /// </summary>
        private void ResetAnimationConrollers()
        {
            foreach (GameObject gameObject in objects)
            {
                if (gameObject is SceneGameObject || gameObject is Item)
                {
                    // All bone poses share one controller, so reading the first bone pose gives
                    // it.
                    InterpolationController lastanimationController = gameObject.GraphicalObject.ModelSceneNode.BonePoses[0].CurrentController as InterpolationController;
                    string holdAnimationId = cutSceneProperties.CutSceneFinalStateAnimationId;
                    if (gameObject.GraphicalObject.ModelSceneNode.Animations.ContainsKey(holdAnimationId))
                    {
                        lastanimationController = new InterpolationController(
                        gameObject.GraphicalObject.ModelSceneNode.Animations[holdAnimationId],
                        InterpolationMethod.Linear);
                    }
                    foreach (BonePose bonePose in gameObject.GraphicalObject.ModelSceneNode.BonePoses)
                    {
                        bonePose.CurrentController = lastanimationController;
                    }
                }
                else if (gameObject is Character)
                {
                    Character character = gameObject as Character;
                    character.AnimationManager.CutSceneAnimation = null;
                    // Puts the character back where it stood before the cut-scene started.
                    character.GraphicalObject.ModelSceneNode.WorldTransformation = characterPositions[character];
                }
                else
                {
                    throw new ApplicationException("Unexpected object type: " + gameObject.GetType());
                }
            }
        }

        #endregion
    }
}
