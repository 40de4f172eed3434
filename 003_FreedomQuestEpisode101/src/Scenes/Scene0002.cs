/*
 * Runs the scene with the mechanical fly, hole cap, air way, two fans and three slider buttons. On
 * entry it looks these objects up by id, wires the fly to the objects it needs and subscribes to
 * navigation interactions; there the slider buttons toggle the fans and the air way and show a fan
 * camera for a few seconds. Each update plays story dialogs once their conditions are met, and
 * scene variables keep each one-shot dialog from playing twice. In trial mode the first allowed
 * exit is held back to show a trial form, and the scene leaves with Vee only after that form
 * closes.
 */
using System;
using System.Collections.Generic;
using FreedomQuest.Common;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Episode101.Items;
using FreedomQuest.Episode101.UI;
using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using Tools.ContentObjects.GameScenesPipeline;
using Tools.GameTypes.GameScenes.Nodes;
using Tools.GameTypes.Story.StoryActions;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0002 : BaseScene
    {
        /// <summary>
        /// Names of scene variables used as played flags; once a flag is set, its dialog or step
        /// does not run again.
        /// </summary>
        private const string Dialog0038IsPlayedVariableName = "Dialog0038IsPlayed";
        private const string Dialog0039IsPlayedVariableName = "Dialog0039IsPlayed";
        private const string Dialog0096IsPlayedVariableName = "Dialog0096IsPlayed";
        private const string MechanicalFlyDialogIsPlayedVariableName = "MechanicalFlyDialogIsPlayed";
        private const string FirstPuzzleSuccessDialogPlayedVariableName = "FirstPuzzleSuccessDialogPlayed";
        private const string SecondPuzzleDialogPlayedVariableName = "SecondPuzzleDialogPlayed";
        private const string SecondPuzzleSuccessDialogPlayedVariableName = "SecondPuzzleSuccessDialogPlayed";

        MechanicalFly2 mechanicalFly;

        HoleCap scene0002_HoleCap;
        AirWay airWay;
        Fan fan1, fan2;
        SliderButton sliderButton1, sliderButton2, sliderButton3;
        CameraBookmark fan1Camera, fan2Camera;

        /// <summary>
        /// exitingScene marks that the trial form has taken over exiting;
        /// shouldExitUsingExitingData becomes true once the form is hidden.
        /// </summary>
        bool exitingScene = false;
        bool shouldExitUsingExitingData = false;
        TrialRoadBlockForm trialRoadBlockForm;
        /// <summary>
        /// Entry node of the exit the player tried, kept so the held-back exit can use it later.
        /// </summary>
        SceneEntryNode usedSceneEntryNode;

        /// <summary>
        /// Armed when the fly reaches full functionality and disarmed when the turn-off dialog
        /// plays.
        /// </summary>
        bool canPlayFlyTurnOffDialog = false;

        /// <summary>
        /// Seconds since a slider button was last used; past 5, the fan camera is dropped and
        /// interactions return.
        /// </summary>
        float timeSinceLastSliderUsage = 0;

        public Scene0002(string sceneId)
            : base(sceneId)
        {
        }

        protected override void OnLoadFromSceneFile(GameSceneData sceneFileData)
        {
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            // Coming from Scene0001, the first arriving character is made the playable player
            // character; the flags are set before base.PrepareForEntering runs.
            if (string.Compare(sceneExitingData.ExitingSceneId, "Scene0001", true) == 0)
            {
                sceneExitingData.CharactersExitingTheScene[0].GameplayProperties.IsPlayable = true;
                sceneExitingData.CharactersExitingTheScene[0].GameplayProperties.IsPlayerCharacter = true;
            }

            base.PrepareForEntering(sceneExitingData);

            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = true;
            }

            // Lookups use fixed ids, and each as cast gives null if the object has another type.
            // The fly is used straight away, so it must exist as a MechanicalFly2.
            mechanicalFly = Items["MechanicalFly2"] as MechanicalFly2;
            SceneGameObject scene0002 = SceneGameObjects["Scene0002"];
            scene0002_HoleCap = SceneGameObjects["Scene0002_HoleCap"] as HoleCap;
            mechanicalFly.Vee = Vee;
            mechanicalFly.HoleCap = scene0002_HoleCap;
            mechanicalFly.HoleCapLocation = Items["HoleCap"];
            // The fly's GroundObject comes from GetRayOccluders over the scene mesh and the hole
            // cap.
            mechanicalFly.GroundObject = GetRayOccluders(scene0002, scene0002_HoleCap);

            airWay = SceneGameObjects["Scene0002_AirWay"] as AirWay;
            airWay.ClosedAirWay = SceneGameObjects["Scene0002_ClosedAirWay"];
            // The closed air way object is enabled again on every entry.
            airWay.ClosedAirWay.ThisEnabled = true;

            fan1 = Items["Fan1"] as Fan;
            fan2 = Items["Fan2"] as Fan;
            sliderButton1 = Items["SliderButton1"] as SliderButton;
            sliderButton2 = Items["SliderButton2"] as SliderButton;
            sliderButton3 = Items["SliderButton3"] as SliderButton;
            fan1Camera = CameraBookmarks["Fan1Camera"];
            fan2Camera = CameraBookmarks["Fan2Camera"];

            // Each entry makes a new scene; the handler of a scene that is no longer the current
            // one lets go on its next event.
            GameStateManager.NavigationManager.AnInteractionOccured += new EventHandler<FreedomQuest.Common.Navigation.InteractionEventArgs>(OnAnInteractionOccured);
        }

        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            // Once the trial form is shown, the normal exit checks stop. The scene stays until the
            // form is hidden, then leaves with the stored entry node and only Vee, ending the game
            // if the form asks for it.
            if (exitingScene)
            {
                if (shouldExitUsingExitingData)
                {
                    sceneExitingData.UsedSceneEntryProperties = usedSceneEntryNode;
                    sceneExitingData.CharactersExitingTheScene.Clear();
                    sceneExitingData.CharactersExitingTheScene.Add(Characters["Vee"]);
                    sceneExitingData.GameEnded = trialRoadBlockForm.ShouldExitGame;

                    return true;
                }

                return false;
            }

            // Because && short-circuits, the trial check runs only when the base class would exit.
            return base.CheckForExiting(sceneExitingData) && CheckForEndOfTrial(sceneExitingData);
        }

        private bool CheckForEndOfTrial(SceneExitingData sceneExitingData)
        {
            // In trial mode the first exit attempt is refused: the trial form is shown as the mini
            // game form, and the entry node is remembered for the later exit.
            if (Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                exitingScene = true;

                trialRoadBlockForm = new TrialRoadBlockForm(GameServices, false);
                trialRoadBlockForm.IsVisible = true;
                MiniGameForm = trialRoadBlockForm;

                usedSceneEntryNode = sceneExitingData.UsedSceneEntryProperties;

                return false;
            }
            else
                return true;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While the trial form exists, all story logic below is skipped; hiding the form lets
            // CheckForExiting complete the exit.
            if (trialRoadBlockForm != null)
            {
                if (!trialRoadBlockForm.IsVisible)
                    shouldExitUsingExitingData = true;
            }
            else
            {
                // Timed dialogs: Dialog0038 after 2 s and Dialog0096 after 8 s of
                // Variables.TotalTime, each played once.
                if (Variables.TotalTime > 2 && !Variables.IsVariableSet(Dialog0038IsPlayedVariableName))
                {
                    Variables.SetVariable(Dialog0038IsPlayedVariableName);
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0038"] as DialogProperties);
                }

                if (Variables.TotalTime > 8 && !Variables.IsVariableSet(Dialog0096IsPlayedVariableName))
                {
                    Variables.SetVariable(Dialog0096IsPlayedVariableName);
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0096"] as DialogProperties);
                }

                // Plays when Vee comes within 2 units of the Dialog0039Location locator.
                if (!Variables.IsVariableSet(Dialog0039IsPlayedVariableName) && IsNearDialog0039Location)
                {
                    Variables.SetVariable(Dialog0039IsPlayedVariableName);
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0039"] as DialogProperties);
                }

                if ((mechanicalFly.FunctionalityLevel > 0) && (!Variables.IsVariableSet(MechanicalFlyDialogIsPlayedVariableName)))
                {
                    Variables.SetVariable(MechanicalFlyDialogIsPlayedVariableName);
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0089"] as DialogProperties);
                }

                // Plays Dialog0091 each time the fly drops below 0.5 functionality after having
                // been at exactly 1. Example: 1 then 0.4 plays it; a later 0.4, 0.8, 0.3 does not,
                // because 1 was not reached again.
                if (Variables.IsVariableSet(MechanicalFlyDialogIsPlayedVariableName))
                {
                    if (mechanicalFly.FunctionalityLevel == 1)
                        canPlayFlyTurnOffDialog = true;

                    if ((mechanicalFly.FunctionalityLevel < 0.5) && canPlayFlyTurnOffDialog)
                    {
                        canPlayFlyTurnOffDialog = false;
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0091"] as DialogProperties);
                    }
                }

                // Runs once, when the hole cap is repaired: it plays Dialog0093, removes the
                // HoleCap item and toggles fan 1.
                if (!Variables.IsVariableSet(FirstPuzzleSuccessDialogPlayedVariableName))
                    if (scene0002_HoleCap.IsRepaired)
                    {
                        Variables.SetVariable(FirstPuzzleSuccessDialogPlayedVariableName);
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0093"] as DialogProperties);
                        Items.Remove(Items["HoleCap"]);
                        fan1.ToggleOnOff();
                    }

                // Dialog0094 plays when Vee is within 1.5 units of the centre of the air way's
                // bounding volume, unless it or the success dialog has already played.
                if (!Variables.IsVariableSet(SecondPuzzleDialogPlayedVariableName) &&
                    !Variables.IsVariableSet(SecondPuzzleSuccessDialogPlayedVariableName) &&
                    IsNearDialog0094Location)
                {
                    Variables.SetVariable(SecondPuzzleDialogPlayedVariableName);

                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0094"] as DialogProperties);
                }

                // The second puzzle counts as solved when the air way is open and fan 2 has
                // stopped.
                if (!airWay.IsClosed)
                {
                    if ((fan2.RotationSpeed == 0) && (!Variables.IsVariableSet(SecondPuzzleSuccessDialogPlayedVariableName)))
                    {
                        Variables.SetVariable(SecondPuzzleSuccessDialogPlayedVariableName);

                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0095"] as DialogProperties);
                    }
                }

                // After 5 s without slider use, the fan camera is cleared and interactions are
                // re-enabled; this repeats on every frame past that point.
                timeSinceLastSliderUsage += elapsedTime;
                if (timeSinceLastSliderUsage > 5)
                {
                    GameStateManager.CameraDirector.CustomCamera = null;
                    GameStateManager.NavigationManager.InteractionsEnabled = true;
                }
            }
        }

        #region Private Methods

        private bool IsNearDialog0039Location
        {
            get
            {
                Vector3 pos, veePos;

                // Distances are straight-line distances between translations, in world units.
                Matrix transform = Locators["Dialog0039Location"].WorldTransformation;
                pos = transform.Translation;
                veePos = Vee.WorldTransformation.Translation;

                return (Vector3.Distance(pos, veePos) < 2.0f);
            }
        }

        private bool IsNearDialog0094Location
        {
            get
            {
                Vector3 pos, veePos;

                pos = airWay.BoundingVolume.Center;
                veePos = Vee.WorldTransformation.Translation;

                return (Vector3.Distance(pos, veePos) < 1.5f);
            }
        }

        private void OnAnInteractionOccured(object sender, FreedomQuest.Common.Navigation.InteractionEventArgs triggeredAction)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            // Only item interactions are handled; any other interactable is ignored.
            Item item = triggeredAction.InteractableObject as Item;
            if (item == null)
                return;

            // Each slider toggles its fan, switches to that fan's camera and blocks further
            // interactions; button 3 toggles fan 2 together with the air way. OnUpdate restores
            // the camera and interactions 5 s later.
            switch (item.ItemProperties.Id)
            {
                case "SliderButton1":
                    fan1.ToggleOnOff();
                    GameStateManager.CameraDirector.CustomCamera = fan1Camera;
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                    timeSinceLastSliderUsage = 0;
                    break;
                case "SliderButton2":
                    fan2.ToggleOnOff();
                    GameStateManager.CameraDirector.CustomCamera = fan2Camera;
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                    timeSinceLastSliderUsage = 0;
                    break;
                case "SliderButton3":
                    fan2.ToggleOnOff();
                    airWay.ToggleOpenClose();
                    GameStateManager.CameraDirector.CustomCamera = fan2Camera;
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                    timeSinceLastSliderUsage = 0;
                    break;
            }
        }

        #endregion
    }
} // FreedomQuest.Episode101.Scenes
