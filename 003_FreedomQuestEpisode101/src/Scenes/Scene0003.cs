/*
 * Scene logic for a lab level. It plays a one-time cut scene when Vee comes near a locator, a
 * one-time Vee dialog, and a repeating number-panel sound, with the last two driven by function
 * values on the Scene0003_CutScenes object. In trial mode, the first allowed exit is held back
 * while a road block form is shown. The exit is finished from the saved entry node once the form
 * hides. The number-panel code is created fresh or restored from scene state under the
 * NumberPanelCode key, which GetSaveState writes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Tools.GameTypes.GameObjects;
using Tools.GameTypes.GameScenes;
using Tools.GameTypes.GameScenes.Nodes;
using Tools.ContentObjects.ParticleObjectsPipeline;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.ContentObjects.GameObjectsPipeline.Functions;
using Tools.ContentObjects.GameScenesPipeline;
using SyroZo.Physics;
using SyroZo.GraphicalUI;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.CameraDirecting;
using FreedomQuest.Common.UI.MainMenu;
using FreedomQuest.Episode101.Items;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0003 : BaseScene
    {
        private SceneCamera sceneCamera;
        private NumberPanelCode numberPanelCode;

        private IFunction panelSoundFunction;
        private Vector3 panelSoundLocation;

        private IFunction veeDialogFunction;

        private bool exitingScene = false;//Trial Version
        private bool shouldExitUsingExitingData = false;//Trial Version
        private UI.TrialRoadBlockForm trialRoadBlockForm = null;//Trial Version
        private SceneEntryNode usedSceneEntryNode; //Trial Version

        private bool isVeeDialogPlayed = false;
        private bool cutScenePlayed = false;

        public Scene0003(string sceneId)
            : base(sceneId)
        {
        }

        /// <summary>
        /// Ignores cutSceneId and builds a camera on the first scene object whose model has
        /// animations. It keeps that camera so OnUpdate can advance it, and gives null when no
        /// object is animated.
        /// </summary>
        public override SyroZo.Utilities.Core.IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            foreach (SceneGameObject gameObject in SceneGameObjects)
            {
                if (gameObject.GraphicalObject.ModelSceneNode.Animations.Count > 0)
                {
                    sceneCamera = new SceneCamera(gameObject.GraphicalObject.ModelSceneNode);
                    return sceneCamera;
                }
            }

            return null;
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            // Vee may be absent when entering, hence the check.
            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }
        }

        protected override void OnLoadFromSceneFile(GameSceneData sceneFileData)
        {
            base.OnLoadFromSceneFile(sceneFileData);

            // A new game uses fixed panel code arguments; a loaded game restores the code instead,
            // so both paths must end in ExtractNeededData.
            numberPanelCode = new NumberPanelCode(4, 4, 6);
            ExtractNeededData();
        }

        protected override void OnLoadFromSceneState(SceneState sceneState)
        {
            base.OnLoadFromSceneState(sceneState);

            // Reads the key that GetSaveState writes.
            numberPanelCode = new NumberPanelCode(sceneState.AdditionalData["NumberPanelCode"]);
            ExtractNeededData();
        }

        /// <summary>
        /// Must run after the base load fills SceneGameObjects and Locators. OnUpdate reads both
        /// functions every frame, so a missing name leaves the field unset.
        /// </summary>
        private void ExtractNeededData()
        {
            SceneGameObject functions = SceneGameObjects["Scene0003_CutScenes"];
            foreach (KeyValuePair<int, IFunction> pair in functions.ActionManager.Functions)
            {
                if (pair.Value.Name == "NumberPanelSoundFunction")
                {
                    panelSoundFunction = pair.Value;
                }
                else if (pair.Value.Name == "VeeDialogFunction")
                {
                    veeDialogFunction = pair.Value;
                }
            }

            panelSoundLocation = Locators["NumberPanelSoundSourceLocation"].WorldTransformation.Translation;
        }

        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            if (exitingScene == true)
            {
                if (shouldExitUsingExitingData == true)
                {
                    // Finishes the held-back exit: the stored entry node is reused, only Vee
                    // leaves, and the form decides whether the game ends.
                    sceneExitingData.UsedSceneEntryProperties = usedSceneEntryNode;
                    sceneExitingData.CharactersExitingTheScene.Clear();
                    sceneExitingData.CharactersExitingTheScene.Add(Characters["Vee"]);
                    sceneExitingData.GameEnded = trialRoadBlockForm.ShouldExitGame;

                    return true;
                }
                return false;
            }

            // The && short-circuits, so the trial check runs only when the base logic already
            // wants to exit.
            return base.CheckForExiting(sceneExitingData) && CheckForEndOfTrial(sceneExitingData);
        }

        private bool CheckForEndOfTrial(SceneExitingData sceneExitingData)
        {
            // In trial mode the first real exit is turned into a pause: the road block form
            // becomes the mini-game, the chosen exit is remembered, and false is returned. Later
            // calls go through the exitingScene branch until OnUpdate sees the form hidden.
            if (Guide.IsTrialMode == true)
            {
                exitingScene = true;

                // Tells the form whether the exit was leading to Scene0004.
                bool isExittigToEndLevelScene = sceneExitingData.UsedSceneEntryProperties.ExitSceneId == "Scene0004" ? true : false;
                trialRoadBlockForm = new UI.TrialRoadBlockForm(GameServices, isExittigToEndLevelScene);
                trialRoadBlockForm.IsVisible = true;
                this.MiniGameForm = trialRoadBlockForm;

                usedSceneEntryNode = sceneExitingData.UsedSceneEntryProperties;

                return false;
            }

            return true;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While the road block form exists, the rest of the scene logic is skipped; hiding the
            // form flags the stored exit to be taken on the next CheckForExiting.
            if (trialRoadBlockForm != null)
            {
                if (trialRoadBlockForm.IsVisible == false)
                {
                    shouldExitUsingExitingData = true;
                }
                return;
            }

            if (sceneCamera != null)
            {
                sceneCamera.Update(elapsedTime);
            }

            // Plays once per scene instance when Vee is within 1.5 units of the lab locator.
            // IsFirstTime picks CutScene0007, otherwise CutScene0008.
            if (cutScenePlayed == false)
            {
                if (IsNearLabCutSceneLocation == true)
                {
                    cutScenePlayed = true;

                    if (IsFirstTime == true)
                    {
                        GameStateManager.StoryManager.PlayCutScene(GameStateManager.GameWorldState.StoryState.StoryActions["CutScene0007"] as Tools.GameTypes.Story.StoryActions.CutSceneProperties);
                    }
                    else
                    {
                        GameStateManager.StoryManager.PlayCutScene(GameStateManager.GameWorldState.StoryState.StoryActions["CutScene0008"] as Tools.GameTypes.Story.StoryActions.CutSceneProperties);
                    }
                }
            }            
            
            // The flag keeps the dialog to one play even while the function value stays positive.
            if (veeDialogFunction.CurrentValue > 0 && isVeeDialogPlayed == false)
            {
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0040"] as Tools.GameTypes.Story.StoryActions.DialogProperties);
                isVeeDialogPlayed = true;
            }

            // Restarts the panel sound whenever the function is positive and the previous play has
            // finished, so it repeats for as long as the value stays above 0.
            if (panelSoundFunction.CurrentValue > 0 && !numberPanelCode.IsPlaying)
            {
                numberPanelCode.Play(GameServices, panelSoundLocation);
            }

            numberPanelCode.Update(elapsedTime);
        }

        public override SceneState GetSaveState()
        {
            SceneState sceneState = new SceneState(this);

            sceneState.AdditionalData["NumberPanelCode"] = numberPanelCode.GetSaveData();

            return sceneState;
        }

        /// <summary>
        /// Straight-line distance under 1.5; Vee offset (1, 0, 1) from the locator is about 1.41
        /// away and counts as near, while (1, 0, 1.2) is about 1.56 and does not.
        /// </summary>
        private bool IsNearLabCutSceneLocation
        {
            get 
            {
                Vector3 position = Locators["LabCutSceneLocation"].WorldTransformation.Translation;
                Vector3 veePosition = Vee.WorldTransformation.Translation;

                return Vector3.Distance(position, veePosition) < 1.5f;
            }
        }
    }
}
