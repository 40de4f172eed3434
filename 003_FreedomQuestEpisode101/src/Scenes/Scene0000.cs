/*
 * Runs a credits scene: on entry it installs its own camera with a hazy effect and frame feedback,
 * plays the "CutScene0007" animation of "Scene0003_CutScenes" at half speed, shows a credits form
 * and turns off the save hint. Update shows a camera hint after 7 seconds and adds a cut-scene
 * form after 15; the scene ends when that form turns disabled or the credits finish. ExitScene
 * only sets a flag, which CheckForExiting turns into a move to "Scene0001", and PrepareForExiting
 * undoes the entry settings.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.UI.InGame;
using FreedomQuest.Episode101.UI;
using FreedomQuest.Common.Items;

using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0000 : BaseScene
    {
        Scene0000Camera camera;
        AnimationController animation;
        /// <summary>
        /// Added to the screen on entry and removed on exit; its IsFinished flag ends the scene.
        /// </summary>
        InGameCreditsForm creditsForm;
        bool shouldExit;
        /// <summary>
        /// Created visible on entry but only added to the screen after 15 seconds.
        /// </summary>
        CutSceneForm cutSceneForm;

        bool cameraHintShown;
        /// <summary>
        /// Each flag makes its timed step in OnUpdate run only once.
        /// </summary>
        bool cutSceneFormShown;

        public Scene0000(string sceneId) 
            : base(sceneId)
        {
        }

		public override void PrepareForEntering(SceneExitingData sceneExitingData)
		{
			base.PrepareForEntering(sceneExitingData);

            camera = new Scene0000Camera(Locators["CameraPosition"].WorldTransformation, GameServices.InputServices);
            GameStateManager.CameraDirector.CustomCamera = camera;
            GameStateManager.CameraDirector.GameCamera.Mode = Common.CameraDirecting.CameraEffect.Hazy;
            GameStateManager.CameraDirector.GameCamera.ModeMultiplier = 0.5f;

            GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.UseFrameFeedback = true;

            var jetPackScene = SceneGameObjects["Scene0003_CutScenes"];
            // Hermite interpolation at speed factor 0.5 plays the clip at half rate, once and
            // without looping.
            animation = new InterpolationController(jetPackScene.GraphicalObject.ModelSceneNode.Animations["CutScene0007"], InterpolationMethod.Hermite);
            animation.IsLooping = false;
            animation.SpeedFactor = 0.5f;

            // Assigning the controller to every bone pose lets this scene's own Update call drive
            // the whole model.
            foreach (BonePose bonePose in jetPackScene.GraphicalObject.ModelSceneNode.BonePoses)
            {
                bonePose.CurrentController = animation;
            }

            creditsForm = new InGameCreditsForm(GameServices);
            creditsForm.IsVisible = true;
            GameServices.UIServices.Screen.Forms.Add(creditsForm);

            GameServices.UIServices.SaveHintUIEnabled = false;

            cutSceneForm = new CutSceneForm(GameServices);
            cutSceneForm.IsVisible = true;
		}

		public override bool CheckForExiting(SceneExitingData sceneExitingData)
		{
            // Once ExitScene has set the flag, every check reports an exit with a fresh entry node
            // naming "Scene0001"; otherwise the base rules decide.
            if (shouldExit)
            {
                sceneExitingData.UsedSceneEntryProperties = new Tools.GameTypes.GameScenes.Nodes.SceneEntryNode();
                sceneExitingData.UsedSceneEntryProperties.ExitSceneId = "Scene0001";
                return true;
            }

            return base.CheckForExiting(sceneExitingData);
		}

		public override void PrepareForExiting(SceneExitingData sceneExitingData)
		{
            base.PrepareForExiting(sceneExitingData);

            // Undoes each entry setting, so the next scene gets the normal camera, no frame
            // feedback and the save hint back.
            GameStateManager.CameraDirector.CustomCamera = null;
            GameStateManager.CameraDirector.GameCamera.Mode = Common.CameraDirecting.CameraEffect.Normal;
            GameStateManager.CameraDirector.GameCamera.ModeMultiplier = 0.0f;

            GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.UseFrameFeedback = false;

            creditsForm.IsVisible = false;
            GameServices.UIServices.Screen.Forms.Remove(creditsForm);

            GameServices.UIServices.SaveHintUIEnabled = true;
		}

		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);

            camera.Update(elapsedTime);
            animation.Update(elapsedTime);

            if ((this.Variables.TotalTime > 7) && !cameraHintShown)
            {
                cameraHintShown = true;
                GameStateManager.HintForm.ShowGenericHint(GameServices.UIServices.ContentProvider.GetGuideText("CameraHintTitle"),
                    GameServices.UIServices.ContentProvider.GetGuideText("CameraHint"), 4.0f);
            }

            if ((this.Variables.TotalTime > 15) && !cutSceneFormShown)
            {
                cutSceneFormShown = true;
                GameServices.UIServices.Screen.Forms.Add(cutSceneForm);
                cutSceneForm.Enabled = true;
            }

            // The cut-scene form is watched only after it was shown; its turning disabled ends the
            // scene and returns before the credits check.
            if(cutSceneFormShown && (!cutSceneForm.Enabled))
            {
                ExitScene();
                return;
            }

            if (creditsForm.IsFinished)
            {
                ExitScene();
            }
		}

        private void ExitScene() 
        {
            cutSceneForm.Enabled = false;
            cutSceneForm.IsVisible = false;
            GameServices.UIServices.Screen.Forms.Remove(cutSceneForm);

            shouldExit = true;
        }
    }
}
