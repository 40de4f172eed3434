/*
 * Runs the opening scene with Tag as the player. It covers a blur that fades into normal bloom,
 * timed dialogs and hints, Vee's arrival after 24 seconds, a rescue puzzle with growing nag
 * intervals, and the exit once the rescued Vee leaves through the first entry. PrepareForEntering
 * saves the bloom settings and the pipe's start transform, and subscribes to story and navigation
 * events. OnUpdate then drives everything from Variables.TotalTime and named flag variables, each
 * set once so its action fires once. In trial mode the exit is held back while a road-block form
 * is shown, and OnUpdate does nothing else until that form hides.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

using SyroZo.SceneManagement.PostEffects;
using SyroZo.Utilities.Core;

using Tools.GameTypes.Story.StoryActions;
using Tools.ContentObjects.GameScenesPipeline;

using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Story;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.UI;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.CameraDirecting;
using FreedomQuest.Common.Entities;
using FreedomQuest.Episode101.UI;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.Characters;

namespace FreedomQuest.Episode101.Scenes
{
    partial class Scene0001 : BaseScene
    {
        #region Fields...

        /// <summary>
        /// Seconds of full blur after the scene starts; the blur then blends into normal bloom over
        /// blurBlendDuration seconds, so it is gone at 15 s. blurBlendDuration is also the throw
        /// hint's display time.
        /// </summary>
        private const float blurDuration = 5;
        private const float blurBlendDuration = 10;
        private const string startDialogSpokenVariableName = "StartDialogSpoken";
        private const string viFirstDialogSpokenVariableName = "ViFirstDialogSpoken";
        private const string cameraHintShownvariableName = "CameraHintShown";
        private const string navigationHintShownvariableName = "NavigationHintShown";
        private const string tagStartedTheRescuePuzzle = "TagStartedTheRescuePuzzle";
        private const string inventoryHintShownVariableName = "InventoryHintShown";

        /// <summary>
        /// VeeArrived also yields the time it was set, which OnUpdate uses for the 3-second arrival
        /// camera. VeeRescued gates exiting, nagging and the reset of a fallen Vee.
        /// </summary>
        private string veeArrivedVariableName = "VeeArrived";
        private string veeRescuedVariableName = "VeeRescued";

        private BloomSettings originalBloom;
        /// <summary>
        /// Blurry preset shown from the start; originalBloom holds whatever the renderer used on
        /// entry, so the blend can return to it.
        /// </summary>
        private BloomSettings blurryBloom = BloomSettings.PresetSettings[7];

        /// <summary>
        /// Pipe transform captured on entry and restored whenever the pipe drops below Y -0.5.
        /// </summary>
        private Matrix pipeDefaultTransformation;

        /// <summary>
        /// Seconds Vee has been out of Tag's reach; past 3 s, veeController makes Vee run to Tag.
        /// The controller is created on first need and then reused.
        /// </summary>
        private float veeUnavailableTime;
        private AICharacterController veeController;
        /// <summary>
        /// Counts nag dialogs already played; the next nag comes once puzzleTime passes 10·(n+1)²
        /// seconds.
        /// </summary>
        private int numberOfVeeNaggings;

        private float puzzleTime;

        /// <summary>
        /// exitingScene is set once the trial road-block form is shown. shouldExitUsingExitingData
        /// is set once that form is hidden, which lets CheckForExiting finally return true.
        /// </summary>
        private bool exitingScene;
        private bool shouldExitUsingExitingData;

        private TrialRoadBlockForm trialRoadBlockForm;

        #endregion // Fields...

        #region Construction...

        public Scene0001(string sceneId)
            : base(sceneId)
        {
        }

        #endregion // Construction...

        #region Overriden methods...

        protected override void OnLoadFromSceneFile(GameSceneData sceneFileData)
        {
            // Tag becomes the player character as soon as the scene file loads. The hatch beam
            // stays off until VeeArrives turns it on.
            Characters.PlayerCharacter = Characters["Tag"];

            Item hatchBeam = Items["HatchBeam"];
            hatchBeam.ThisEnabled = false;
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            GameStateManager.StoryManager.PlayCutScene(GameStateManager.GameWorldState.StoryState.StoryActions["CutScene0001"] as CutSceneProperties);
            // Each handler subscribed here detaches itself the first time it fires while another
            // scene is current.
            GameStateManager.StoryManager.CutSceneStarted += OnCutSceneStarted;
            GameStateManager.StoryManager.CutSceneEnded += OnCutSceneEnded;
            GameStateManager.StoryManager.DialogEnded += OnDialogEnded;

            if (Vee != null)
            {
                Vee.CanBeThrown = true;
                Vee.LightCastsShadow = false;
            }

            // The current settings are saved before being replaced, so UpdateBloom can blend back
            // to exactly what the renderer used before the scene.
            originalBloom = GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings;
            GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings = blurryBloom;

            pipeDefaultTransformation = Items["Pipe"].WorldTransformation;

            GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While the trial road-block form exists, the rest of the update is skipped. Once the
            // player hides it, the flag lets CheckForExiting leave the scene.
            if (trialRoadBlockForm != null)
            {
                if (!trialRoadBlockForm.IsVisible)
                {
                    shouldExitUsingExitingData = true; 
                }

                return;
            }

            UpdateBloom(elapsedTime);

            if (GameStateManager.StoryManager.CurrentState == StoryStates.Standby)
            {
                Characters["Tag"].AnimationManager.FacialExpression = FacialExpressions.Angry;
            }
            
            // Each timed event is guarded by a flag variable so it fires on the first frame past
            // its time and never again. For example, the start dialog plays just after 5 s and the
            // 10-second navigation hint appears at 12 s.
            if (Variables.TotalTime > blurDuration && !Variables.IsVariableSet(startDialogSpokenVariableName))
            {
                Variables.SetVariable(startDialogSpokenVariableName);

                DialogProperties lastDialog = GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0007"] as DialogProperties;
                GameStateManager.StoryManager.PlayDialog(lastDialog);
            }
            
            if (Variables.TotalTime > 12.0f && !Variables.IsVariableSet(navigationHintShownvariableName))
            {
                Variables.SetVariable(navigationHintShownvariableName);

                GameStateManager.HintForm.ShowGenericHint(GameServices.UIServices.ContentProvider.GetGuideText("NavigationHintTitle"), 
                    GameServices.UIServices.ContentProvider.GetGuideText("NavigationHint"), 
                    10.0f);
            }

            // Called on every frame after 24 s; VeeArrives returns at once after its own flag is
            // set.
            if (Variables.TotalTime > 24.0f)
            {
                VeeArrives();
            }

            float veeArrivedTime;
            if (Variables.IsVariableSet(veeArrivedVariableName, out veeArrivedTime))
            {
                // For the first 3 seconds after the stored arrival time, the camera is held on
                // bookmark 0 with interactions off. After that, the custom camera is cleared and
                // interactions are re-enabled on every frame.
                if (Variables.TotalTime - veeArrivedTime > 0f && Variables.TotalTime - veeArrivedTime < 3f)
                {
                    GameStateManager.CameraDirector.CustomCamera = CameraBookmarks[0];
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                }
                else
                {
                    GameStateManager.CameraDirector.CustomCamera = null;
                    GameStateManager.NavigationManager.InteractionsEnabled = true;
                }
            }

            // Hatch1 exists only after VeeArrives, so this dialog can start only once Vee has
            // arrived and the player interacts with the new hatch. The player's velocity is zeroed
            // before the dialog plays.
            if (GameStateManager.NavigationManager.WorldInteraction != null &&
                GameStateManager.NavigationManager.WorldInteraction.ObjectInWorld is Item && 
                (GameStateManager.NavigationManager.WorldInteraction.ObjectInWorld as Item).ItemProperties.Id == "Hatch1" && 
                !Variables.IsVariableSet(viFirstDialogSpokenVariableName))
            {
                Variables.SetVariable(viFirstDialogSpokenVariableName);

                Characters.PlayerCharacter.PhysicalCharacter.RigidBody.LinearVelocity = Vector3.Zero;

                DialogProperties dialog = GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0009"] as DialogProperties;
                GameStateManager.StoryManager.PlayDialog(dialog);
            }

            // Puzzle time builds up only while the puzzle has started (Dialog0015 ended), Vee is
            // not yet rescued and the story manager is in Standby, so time spent in dialogs does
            // not count.
            if (!Variables.IsVariableSet(veeRescuedVariableName) && 
                GameStateManager.StoryManager.CurrentState == StoryStates.Standby &&
                Variables.IsVariableSet(tagStartedTheRescuePuzzle))
            {
                puzzleTime += elapsedTime;

                // puzzleTime is never reset, so the thresholds are cumulative and grow
                // quadratically: nags play at 10 s, 40 s, 90 s and 160 s of puzzle time.
                if (puzzleTime > 10 * ((numberOfVeeNaggings + 1) * (numberOfVeeNaggings + 1)))
                {
                    //After another 10 seconds, Vee naggs again...
                    ++numberOfVeeNaggings;

                    DialogProperties naggingDialog = GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0035"] as DialogProperties;
                    GameStateManager.StoryManager.PlayDialog(naggingDialog);
                }
            }

            //Reset the pipe to its default transformation if it fell off the cliff
            Item pipe = Items["Pipe"];
            if (pipe != null)
            {
                Matrix pipeTransformation = pipe.WorldTransformation;
                // Below Y -0.5 the pipe counts as fallen; it is put back at its entry transform
                // and its physics mode is reset to Default.
                if (pipeTransformation.Translation.Y < -0.5f)
                {
                    pipe.WorldTransformation = pipeDefaultTransformation;
                    ((IPickableObject)pipe).PhysicsMode = PhysicsModes.Default;
                }
            }

            // After the rescue, a fallen Vee is moved to the VeeSecondaryPosition locator.
            if (Variables.IsVariableSet(veeRescuedVariableName) && Characters["Vee"] != null)
            {
                Matrix veeTransformation = Characters["Vee"].WorldTransformation;
                if (veeTransformation.Translation.Y < -0.5f)
                {
                    Characters["Vee"].WorldTransformation = Locators["VeeSecondaryPosition"].WorldTransformation;
                }
            }

            //Check if Vee encounters any difficulties
            if (Characters["Vee"] != null)
            {
                Vee vee = Vee;
                Tag tag = Characters.PlayerCharacter as Tag;

                Vector3 veePosition = vee.WorldTransformation.Translation;
                Vector3 tagPosition = tag.WorldTransformation.Translation;
                // Height and ground-plane gaps are measured separately. Y is zeroed only on the
                // local Vector3 copies, which are structs, so the characters' transforms are not
                // changed.
                float yDifference = (float)Math.Abs(tagPosition.Y - veePosition.Y);

                tagPosition.Y = veePosition.Y = 0;
                float xzDifference = Vector3.Distance(tagPosition, veePosition);

                // Vee is out of reach when more than 1.5 apart in height or more than 1.0 apart on
                // the ground plane, e.g. Tag standing 2 units higher. Coming back within reach
                // resets the timer and stops any running follow.
                if (yDifference > 1.5f || xzDifference > 1.0f)
                {
                    veeUnavailableTime += (float)elapsedTime;
                }
                else if (veeUnavailableTime > 0)
                {
                    veeUnavailableTime = 0;

                    if (veeController != null)
                    {
                        veeController.Stop();
                    }
                }

                // After 3 s out of reach, Vee runs toward Tag's current transform, retargeted
                // every frame until back within reach.
                if (veeUnavailableTime > 3)
                {
                    //Vee must come to Tag
                    if (veeController == null)
                    {
                        veeController = new AICharacterController(vee);
                        veeController.ShouldRun = true;
                    }

                    veeController.SetMovementTarget(tag.WorldTransformation);
                    veeController.Update(elapsedTime);
                }
            }
            else
            {
                // With no Vee in the scene, the timer and any follow are cleared.
                if (veeUnavailableTime > 0)
                {
                    veeUnavailableTime = 0;

                    if (veeController != null)
                    {
                        veeController.Stop();
                    }
                }
            }
        }

        private void UpdateBloom(float elapsedTime)
        {
            // After 15 s the settings are left as last set. Before 5 s the clamp keeps amount at
            // 0; at TotalTime 10, amount is (10 - 5) / 10 = 0.5, an even blend.
            if (Variables.TotalTime > blurDuration + blurBlendDuration)
            {
                return;
            }
            else
            {
                float amount = MathHelper.Clamp((Variables.TotalTime - blurDuration) / blurBlendDuration, 0, 1);

                //Update blending of blurry bloom to default bloom
                if (amount == 1)
                {
                    // At exactly 1 the saved settings object itself is restored instead of a
                    // blend.
                    GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings = originalBloom;
                }
                else
                {
                    GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings =
                        BloomSettings.Lerp(blurryBloom, originalBloom, amount, "Blend");
                }
            }
        }

        public override IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            // The comparison ignores case. CutScene0001 uses a first-person camera on Tag; other
            // cut scenes use the Cut-SceneCamera bookmark.
            if (string.Compare(cutSceneId, "CutScene0001", true) == 0)
            {
                return new FirstPersonCamera(Characters["Tag"], GameServices.GameEntityFactory.LoadCharacterData("Tag"));
            }
            else if (string.Compare(cutSceneId, "CutScene0001", true) == 0)
            {
                return CameraBookmarks["CutScene0001Camera"];
            }

            return CameraBookmarks["Cut-SceneCamera"];
        }

        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            if (!Variables.IsVariableSet(veeRescuedVariableName))
            {
                return false; //Vee has not been rescued yet
            }

            if (Characters["Vee"] == null)
            {
                return false;
            }

            // Once the trial form is up, exiting waits for OnUpdate to mark the form hidden;
            // GameEnded then takes the form's choice.
            if (exitingScene)
            {
                if (shouldExitUsingExitingData)
                {
                    sceneExitingData.UsedSceneEntryProperties = Entries[0].SceneEntryProperties;
                    sceneExitingData.CharactersExitingTheScene.Clear();
                    sceneExitingData.CharactersExitingTheScene.Add(Characters["Vee"]);
                    sceneExitingData.GameEnded = trialRoadBlockForm.ShouldExitGame;
                    return true;
                }

                return false;
            }

            // With the facing check off, only Vee's passage through the first entry is tested.
            Entries[0].CheckForCharacterFacing = false;

            if (Entries[0].IsExitingThroughThis(Characters["Vee"]))
            {
                sceneExitingData.UsedSceneEntryProperties = Entries[0].SceneEntryProperties;
                sceneExitingData.CharactersExitingTheScene.Clear();
                sceneExitingData.CharactersExitingTheScene.Add(Characters["Vee"]);

                // In trial mode this returns false, and the exit is completed later through the
                // exitingScene branch above.
                return CheckForEndOfTrial(sceneExitingData);
            }

            return false;
        }

        private bool CheckForEndOfTrial(SceneExitingData sceneExitingData)
        {
            // In trial mode the exit is held back: the road-block form becomes the mini-game form,
            // and OnUpdate waits for the player to hide it.
            if (Guide.IsTrialMode)
            {
                exitingScene = true;
                trialRoadBlockForm = new TrialRoadBlockForm(GameServices, false);
                trialRoadBlockForm.IsVisible = true;

                MiniGameForm = trialRoadBlockForm;

                return false;
            }

            return true;
        }

        private void OnCutSceneStarted(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.CutSceneStarted -= OnCutSceneStarted;
                return;
            }

            switch (e.CutSceneId.ToUpper())
            {
                // CutScene0005 turns the beam off and sets VeeRescued, which allows exiting and
                // stops nagging.
                case "CUTSCENE0005":
                    Item hatchBeam = Items["HatchBeam"];
                    hatchBeam.ThisEnabled = false;

                    Variables.SetVariable(veeRescuedVariableName);
                    break;
            }
        }

        private void OnCutSceneEnded(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.CutSceneEnded -= OnCutSceneEnded;
                return;
            }

            switch (e.CutSceneId.ToUpper())
            {
                case "CUTSCENE0005":
                    {
                        Vee vee = Characters["Vee"] as Vee;
                        if (vee != null)
                        {
                            // After CutScene0005 ends, Tag is given Vee to hold and Dialog0019
                            // plays.
                            Characters.PlayerCharacter.ObjectInHandManager.PutObjectInHand(vee, this);

                            DialogProperties dialog = GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0019"] as DialogProperties;
                            GameStateManager.StoryManager.PlayDialog(dialog);
                        }
                        break;
                    }
               
            }
        }

        private void OnDialogEnded(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.DialogEnded -= OnDialogEnded;
                return;
            }

            switch (e.DialogId.ToUpper())
            {
                // The end of Dialog0015 starts the rescue puzzle, which the nag timer in OnUpdate
                // depends on.
                case "DIALOG0015":
                    Variables.SetVariable(tagStartedTheRescuePuzzle);
                    break;

                // The throw hint reuses blurBlendDuration, so it shows for 10 seconds.
                case "DIALOG0029" :
                    GameStateManager.HintForm.ShowGenericHint(GameServices.UIServices.ContentProvider.GetGuideText("ThrowHintTitle"), 
                        GameServices.UIServices.ContentProvider.GetGuideText("ThrowHint"), 
                        blurBlendDuration);
                    break;
            }
        }

        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            // The first pick-up of any object shows the inventory hint, once, for 5 seconds.
            if (e.Interaction == Interactions.PickupObjectInWorld && !Variables.IsVariableSet(inventoryHintShownVariableName))
            {
                Variables.SetVariable(inventoryHintShownVariableName);

                GameStateManager.HintForm.ShowGenericHint(GameServices.UIServices.ContentProvider.GetGuideText("InventoryHintTitle"), 
                    GameServices.UIServices.ContentProvider.GetGuideText("InventoryHint"),
                    5.0f);
            }
        }

        private void VeeArrives()
        {
            //Vee arrives in a capsule and opens the door inside it...
            if (Variables.IsVariableSet(veeArrivedVariableName))
            {
                return;
            }

            // The scene-file Hatch0 is swapped for a newly created Hatch1 at the same transform;
            // OnUpdate watches for interaction with Hatch1 to start Dialog0009.
            Item hatch0 = Items["Hatch0"];
            Item hatch1 = GameServices.GameEntityFactory.CreateItem("Hatch1");
            hatch1.WorldTransformation = hatch0.WorldTransformation;
            hatch1.ThisEnabled = true;
            Items.Add(hatch1);

            hatch0.ThisEnabled = false;
            Items.Remove(hatch0);

            // Vee is added disabled and not playable at the VeeIntialPosition locator, and the
            // hatch beam is turned on with it.
            Vee vee = GameServices.GameEntityFactory.CreateCharacter("Vee") as Vee;
            vee.ThisEnabled = false;
            vee.GameplayProperties.IsPlayable = false;
            ((IPickableObject)vee).PhysicsMode = PhysicsModes.Default;
            vee.WorldTransformation = Locators["VeeIntialPosition"].WorldTransformation;
            Characters.Add(vee);

            Item hatchBeam = Items["HatchBeam"];
            hatchBeam.ThisEnabled = true;

            // Setting the flag makes later calls return early and records the arrival time used by
            // the camera hold in OnUpdate.
            Variables.SetVariable(veeArrivedVariableName);
        }

        #endregion // Overriden methods...
    }
}
