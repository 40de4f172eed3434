/*
 * Runs the lab scene's gas puzzle. On entry it caches the box, fan, light, bloom and alarm and
 * subscribes three event handlers. The first update reads the trigger positions. Walking near a
 * trigger starts the puzzle through a cutscene, and pushing the box to a target offset with the
 * fan on solves it. After the keypad warning and until the puzzle is solved, a gas timer blurs the
 * screen, the light pulses red with an alarm, and Vee nags; if the timer passes 60 the player
 * dies. Using the keypad either warns or sets isExiting, which CheckForExiting reads. Progress
 * lives in named scene variables; the timers and flags are fields of this instance.
 */
using System;
using FreedomQuest.Common;
using FreedomQuest.Common.CameraDirecting;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Physics;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;
using FreedomQuest.Episode101.Items;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.PostEffects;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
namespace FreedomQuest.Episode101.Scenes
{
    class Scene0008 : BaseScene
    {
        /// <summary>
        /// Names of the scene variables that record puzzle progress; each is only ever set here,
        /// never cleared.
        /// </summary>
        const string startupDialogPlayedVariableName = "StartupDialogPlayed";
        const string gassPuzzleStartedVariableName = "GasPuzzleStarted";
        const string boxMovedRightVariableName = "BoxMovedRight";
        const string gassPuzzleSolvedVariableName = "GasPuzzleSolved";
        /// <summary>
        /// Blur falls by elapsed/10 per frame once the gas stops, so full blur fades out over 10
        /// seconds.
        /// </summary>
        const float blurBlendDuration = 10f;
        const float maxGasTime = 60; // one minutes
        /// <summary>
        /// Seconds the fan camera holds after a switch before OnUpdate hands control back.
        /// </summary>
        const float fanTurnTime = 5f;

        MetalBox metalBox;

        BloomSettings originalBloom;
        /// <summary>
        /// Preset 7 is the blend target; the start point is originalBloom.
        /// </summary>
        BloomSettings blurryBloom = BloomSettings.PresetSettings[7];

        Scene0008Fan fan;

        PointLightSceneNode light;

        FreedomQuest.Common.Services.SoundCue alarmSound;

        Scene0008IntroCamera introCamera;
        SceneCamera sceneCamera;

        Microsoft.Xna.Framework.Vector3 cutSceneTriggerPosition1;
        Microsoft.Xna.Framework.Vector3 cutSceneTriggerPosition2;
        Microsoft.Xna.Framework.Vector3 cutSceneTriggerPosition3;

        /// <summary>
        /// Grows only while the gas is active (warning played, puzzle started, not solved) and is
        /// never reset. It drives the blur, the nags and the death check.
        /// </summary>
        float timeFromGasRelease;

        float blurFactor;

        bool firstUpdate = true;

        /// <summary>
        /// Counts Vee's nags so far; the next nag waits for the gas timer to pass 15 × (count + 1).
        /// </summary>
        int numberOfVeeNaggings = 0;

        /// <summary>
        /// lightTime drives the red pulse. lightBlendTime runs 0–1 over one second after each
        /// on/off change of the alarm state, which lastTimeState remembers.
        /// </summary>
        float lightTime;

        float lightBlendTime;
        bool lastTimeState;

        /// <summary>
        /// Colour the light fades from, captured at each alarm state change.
        /// </summary>
        Microsoft.Xna.Framework.Graphics.Color lastColorToBlendFrom;

        bool isExiting = false;

        Microsoft.Xna.Framework.Graphics.Color greenColor = new Microsoft.Xna.Framework.Graphics.Color(192, 255, 192);
        Microsoft.Xna.Framework.Graphics.Color redColor1 = new Microsoft.Xna.Framework.Graphics.Color(128, 0, 0);
        Microsoft.Xna.Framework.Graphics.Color redColor2 = new Microsoft.Xna.Framework.Graphics.Color(255, 100, 100);

        /// <summary>
        /// Starts at MaxValue so the control-return check in OnUpdate passes before the fan is ever
        /// switched.
        /// </summary>
        float timeFromFanSwitch = float.MaxValue;

        public Scene0008(string sceneId)
            : base(sceneId)
        {
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }

            this.metalBox = this.Items["MetalBox1"] as MetalBox;
            this.metalBox.Tag = this.Characters["Tag"] as FreedomQuest.Episode101.Characters.Tag;
            this.metalBox.IsPushable = true;
            if (this.Variables.IsVariableSet(boxMovedRightVariableName))
            {
                this.metalBox.IsPushable = false;
            }

            this.fan = this.SceneGameObjects["Scene0008_Fan"] as Scene0008Fan;

            this.originalBloom = this.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings;

            this.light = this.SceneGameObjects["Scene0008"].GraphicalObject.Lights[0];
            this.lastColorToBlendFrom = this.light.Color;

            this.alarmSound = new FreedomQuest.Common.Services.SoundCue("Effects - Lab Alarm", null, this.GameServices.AudioServices);
            this.alarmSound.Volume = 1f;

            // Event handlers are added on every entry, which makes a new scene; each lets go once
            // this scene is no longer the current one.
            this.GameStateManager.NavigationManager.AnInteractionOccured += new EventHandler<InteractionEventArgs>(OnAnInteractionOccured);
            this.GameStateManager.StoryManager.DialogStarted += new EventHandler<DialogEventArgs>(OnDialogStarted);
            this.GameStateManager.StoryManager.DialogEnded += new EventHandler<DialogEventArgs>(OnDialogEnded);
        }

        /// <summary>
        /// Once the keypad sets isExiting, the player leaves through entry "2" and the bloom is
        /// restored so the gas blur does not carry into the next scene.
        /// </summary>
        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            if (this.isExiting)
            {
                sceneExitingData.UsedSceneEntryProperties = this.Entries["2"].SceneEntryProperties;
                sceneExitingData.CharactersExitingTheScene.Add(this.Characters.PlayerCharacter);
                this.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings = this.originalBloom;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ignores cutSceneId and always builds a camera from the cutscene model node. It is stored
        /// so that OnUpdate can advance it every frame.
        /// </summary>
        public override IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            SceneGameObject cutSceneIntro = this.SceneGameObjects["Scene0008_CutScenes"];

            this.sceneCamera = new SceneCamera(cutSceneIntro.GraphicalObject.ModelSceneNode);

            return this.sceneCamera;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            if (this.sceneCamera != null)
            {
                this.sceneCamera.Update(elapsedTime);
            }

            // Trigger positions are read on the first update rather than on entry.
            if (firstUpdate)
            {
                this.cutSceneTriggerPosition1 = this.Locators["CutSceneTrigger1"].WorldTransformation.Translation;
                this.cutSceneTriggerPosition2 = this.Locators["CutSceneTrigger2"].WorldTransformation.Translation;
                this.cutSceneTriggerPosition3 = this.Locators["CutSceneTrigger3"].WorldTransformation.Translation;
                firstUpdate = false;
            }

            // While the warning has played and the puzzle is unsolved, Tag's and Vee's faces are
            // set to scared on every frame the story is idle.
            if (this.keyPadWarningPlayed && !this.Variables.IsVariableSet(gassPuzzleSolvedVariableName))
            {
                if (this.GameStateManager.StoryManager.CurrentState == StoryStates.Standby)
                {
                    this.Characters["Tag"].AnimationManager.FacialExpression = Common.Characters.AnimationManagement.FacialExpressions.Scared;
                    this.Vee.AnimationManager.FacialExpression = Common.Characters.AnimationManagement.FacialExpressions.Scared;
                }
            }

            // The intro plays once: on the first visit, after more than 1 second of session time,
            // and only if its variable is unset. Setting introCamera also blocks the control
            // hand-back at the end of OnUpdate until Dialog0111 ends.
            if (this.IsFirstTime &&
                this.Variables.LastSessionTime > 1f && !this.Variables.IsVariableSet(startupDialogPlayedVariableName))
            {
                this.introCamera = new Scene0008IntroCamera(this.GameStateManager);

                this.GameStateManager.CameraDirector.CustomCamera = this.introCamera;

                this.Variables.SetVariable(startupDialogPlayedVariableName);

                this.GameStateManager.StoryManager.PlayDialog(
                    this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0105"] as
                    Tools.GameTypes.Story.StoryActions.DialogProperties);
            }

            if (this.introCamera != null)
            {
                this.introCamera.Update(elapsedTime);
            }

            if (!this.Variables.IsVariableSet(gassPuzzleStartedVariableName))
            {
                Microsoft.Xna.Framework.Vector3 playerPosition = this.Characters.PlayerCharacter.WorldTransformation.Translation;

                // The distance is 3D, so height counts as well. For example, a player 1.4 from the
                // second trigger starts the puzzle.
                if (Microsoft.Xna.Framework.Vector3.Distance(playerPosition, this.cutSceneTriggerPosition1) < 1.5 ||
                    Microsoft.Xna.Framework.Vector3.Distance(playerPosition, this.cutSceneTriggerPosition2) < 1.5 ||
                    Microsoft.Xna.Framework.Vector3.Distance(playerPosition, this.cutSceneTriggerPosition3) < 1.5)
                {
                    this.Variables.SetVariable(gassPuzzleStartedVariableName);

                    this.GameStateManager.StoryManager.PlayCutScene(this.GameStateManager.GameWorldState.StoryState.StoryActions["CutScene0022"] as Tools.GameTypes.Story.StoryActions.CutSceneProperties);
                }
            }

            // The box counts as moved when its offset is within 0.25 of (1.2, 0, -0.55). For
            // example, an offset of (1.0, 0, -0.5) is √(0.04 + 0.0025) ≈ 0.206 away, so it counts.
            // The box is then locked, the dropped tube is removed, and Dialog0120 plays if the fan
            // is off.
            if (this.Variables.IsVariableSet(gassPuzzleStartedVariableName) && 
                !this.Variables.IsVariableSet(boxMovedRightVariableName) &&
                Microsoft.Xna.Framework.Vector3.Distance(this.metalBox.CurrentOffset, new Microsoft.Xna.Framework.Vector3(1.2f, 0, -0.55f)) < 0.25f)
            {
                // move to right side
                this.metalBox.IsPushable = false;
                this.Variables.SetVariable(boxMovedRightVariableName);
                this.Items.Remove(this.Items["LabDroppedTube"]);

                if (!fan.IsTurnedOn)
                {
                    this.GameStateManager.StoryManager.PlayDialog(
                        this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0120"] as
                        Tools.GameTypes.Story.StoryActions.DialogProperties);
                }
            }

            // Once solved, the gas timer stops, the light returns to green, and the nags stop.
            if (!this.Variables.IsVariableSet(gassPuzzleSolvedVariableName) && 
                this.fan.IsTurnedOn && 
                this.Variables.IsVariableSet(boxMovedRightVariableName))
            {
                this.Variables.SetVariable(gassPuzzleSolvedVariableName);

                this.GameStateManager.StoryManager.PlayDialog(
                        this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0122"] as
                        Tools.GameTypes.Story.StoryActions.DialogProperties);
            }

            UpdateGasEffect(elapsedTime);

            UpdateLight(elapsedTime);

            UpdateVeeRandomDialog(elapsedTime);

            // Control returns only when no intro is running, at least 5 s have passed since the
            // last fan switch, the keypad camera is not active, and the player is alive.
            this.timeFromFanSwitch += elapsedTime;
            // No introCamera means no dialog is taking place right now
            if (introCamera == null &&
                this.timeFromFanSwitch > fanTurnTime &&
                GameStateManager.CameraDirector.CustomCamera != this.CameraBookmarks["KeyPadCamera"] &&
                !Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                // give the player control back
                this.GameStateManager.CameraDirector.CustomCamera = null;
                this.GameStateManager.NavigationManager.InteractionsEnabled = true;
            }
        }

        /// <summary>
        /// The gas builds at half speed once the fan is on or the box is moved, so reaching 60 then
        /// takes 120 s. The blur is timer/60, so 30 s with neither gives a factor of 0.5, halfway
        /// between the two bloom settings. Once the gas stops, the blur decays toward 0, and at 0
        /// the original bloom is restored exactly.
        /// </summary>
        private void UpdateGasEffect(float elapsedTime)
        {
            if (this.keyPadWarningPlayed && this.Variables.IsVariableSet(gassPuzzleStartedVariableName) && !this.Variables.IsVariableSet(gassPuzzleSolvedVariableName))
            {
                if (this.fan.IsTurnedOn || this.Variables.IsVariableSet(boxMovedRightVariableName))
                {
                    this.timeFromGasRelease += elapsedTime * 0.5f;
                }
                else
                {
                    this.timeFromGasRelease += elapsedTime;
                }

                this.blurFactor = this.timeFromGasRelease / maxGasTime;
            }
            else
            {
                this.blurFactor -= elapsedTime / blurBlendDuration;
            }

            this.blurFactor = MathHelper.Clamp(this.blurFactor, 0, 1);

            if (this.blurFactor <= 0)
            {
                this.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings = this.originalBloom;
            }
            else
            {
                this.GameServices.GraphicsServices.SceneManager.RenderServices.PostEffectRenderer.Settings =
                    BloomSettings.Lerp(
                    this.originalBloom,
                    this.blurryBloom, this.blurFactor, "Blend");
            }          

            // Once the timer is past 60, this runs every frame: interactions are disabled, health
            // is set to 0 and the camera is released.
            if (timeFromGasRelease > maxGasTime)
            {
                this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                Characters.PlayerCharacter.GameplayProperties.Health = 0;
                this.GameStateManager.CameraDirector.CustomCamera = null;
            }
        }

        /// <summary>
        /// Nags fire after 15, 30 and 45 s of gas, and so on, at most one per frame. For example,
        /// with no nags yet and the timer at 15.1, Dialog0118 plays and the count becomes 1, so the
        /// next nag waits until the timer passes 30. A nag missed while a dialog runs plays as soon
        /// as the story is idle again.
        /// </summary>
        private void UpdateVeeRandomDialog(float elapsedTime)
        {
            if (!this.keyPadWarningPlayed)
            {
                return;
            }

            if (!this.Variables.IsVariableSet(gassPuzzleStartedVariableName))
            {
                return;
            }
            if (this.Variables.IsVariableSet(gassPuzzleSolvedVariableName))
            {
                return;
            }
            if (this.GameStateManager.StoryManager.CurrentState != StoryStates.Standby)
            {
                return;
            }

            if (Characters.PlayerCharacter.GameplayProperties.IsDead)
            {
                return;
            }

            if (timeFromGasRelease > 15 * (numberOfVeeNaggings + 1))
            {
                numberOfVeeNaggings++;
                this.GameStateManager.StoryManager.PlayDialog(
                        this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0118"] as
                        Tools.GameTypes.Story.StoryActions.DialogProperties);
            }
        }

        /// <summary>
        /// The pulse factor |sin(π·t)| repeats every second and lerps between the two reds. The
        /// alarm restarts near whole seconds: at t = 1.05 the factor is about 0.156, below 0.2, so
        /// it plays if the sound has stopped. On each state change the current colour is captured,
        /// so the switch to red or back to green fades over one second.
        /// </summary>
        private void UpdateLight(float elapsedTime)
        {
            lightTime += elapsedTime;
            lightBlendTime += elapsedTime;
            if (lightBlendTime > 1f)
            {
                lightBlendTime = 1;
            }

            bool currentTimeState = this.keyPadWarningPlayed && this.Variables.IsVariableSet(gassPuzzleStartedVariableName) && !this.Variables.IsVariableSet(gassPuzzleSolvedVariableName);
            
            if (currentTimeState != lastTimeState)
            {
                lightBlendTime = 0;
                lastColorToBlendFrom = this.light.Color;
            }
            Microsoft.Xna.Framework.Graphics.Color colorToBlendTo;

            if (currentTimeState)
            {
                float factor = (float)System.Math.Abs(System.Math.Sin(lightTime * System.Math.PI));
                if (factor < 0.2 && alarmSound.IsStopped)
                {
                    alarmSound.Play();
                }
                colorToBlendTo = Microsoft.Xna.Framework.Graphics.Color.Lerp(redColor1, redColor2, factor);
            }
            else
            {
                colorToBlendTo = greenColor;
            }

            this.light.Color = Microsoft.Xna.Framework.Graphics.Color.Lerp(lastColorToBlendFrom, colorToBlendTo, lightBlendTime);

            lastTimeState = currentTimeState;
        }

        /// <summary>
        /// Set when Dialog0114 or Dialog0122 starts; it gates the gas, the red light and the nags.
        /// </summary>
        bool keyPadWarningPlayed = false;
        /// <summary>
        /// Unsubscribes itself the first time it fires while another scene is current. The keypad
        /// warns while the puzzle is running and otherwise sets isExiting, including before the
        /// puzzle starts. The fan switch toggles the fan, locks interactions behind the fan camera
        /// and restarts the 5 s hold that OnUpdate checks.
        /// </summary>
        void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            if (e.Interaction == Interactions.UseObjectInWorld && e.InteractableObject is Item &&
                (e.InteractableObject as Item).ItemProperties.Id == "LabKeyPad")
            {
                if (this.Variables.IsVariableSet(gassPuzzleStartedVariableName) && !this.Variables.IsVariableSet(gassPuzzleSolvedVariableName))
                {
                    this.GameStateManager.StoryManager.PlayDialog(
                        this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0114"] as
                        Tools.GameTypes.Story.StoryActions.DialogProperties);
                }
                else
                {
                    this.isExiting = true;
                }
            }
            if (e.Interaction == Interactions.UseObjectInWorld && e.InteractableObject is Item &&
                (e.InteractableObject as Item).ItemProperties.Id == "LabFanSwitch")
            {
                fan.IsTurnedOn = !fan.IsTurnedOn;
                this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                this.GameStateManager.CameraDirector.CustomCamera = this.CameraBookmarks["FanCamera"] as IBasicCamera;
                this.timeFromFanSwitch = 0f;

                if (fan.IsTurnedOn && !this.Variables.IsVariableSet(boxMovedRightVariableName))
                {
                    this.GameStateManager.StoryManager.PlayDialog(
                        this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0121"] as
                        Tools.GameTypes.Story.StoryActions.DialogProperties);
                }
            }
        }

        /// <summary>
        /// The warning and solved dialogs both lock the player behind the keypad camera and set
        /// keyPadWarningPlayed. Dialog0111 moves the intro camera to its final view, so it expects
        /// introCamera to have been created.
        /// </summary>
        void OnDialogStarted(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.DialogStarted -= OnDialogStarted;
                return;
            }

            if (e.DialogId == "Dialog0114" || e.DialogId == "Dialog0122")
            {
                this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                this.GameStateManager.CameraDirector.CustomCamera = this.CameraBookmarks["KeyPadCamera"] as IBasicCamera;
                keyPadWarningPlayed = true;
            }

            if (e.DialogId == "Dialog0111")
            {
                // Go to final position
                this.introCamera.GoToFinalView();
            }
        }

        /// <summary>
        /// Undoes the lock from OnDialogStarted. Clearing introCamera when Dialog0111 ends is what
        /// lets OnUpdate hand control back.
        /// </summary>
        void OnDialogEnded(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.DialogEnded -= OnDialogEnded;
                return;
            }

            if (e.DialogId == "Dialog0114" || e.DialogId == "Dialog0122")
            {
                this.GameStateManager.NavigationManager.InteractionsEnabled = true;
                this.GameStateManager.CameraDirector.CustomCamera = null;
            }

            if (e.DialogId == "Dialog0111")
            {
                this.introCamera = null;
                this.GameStateManager.CameraDirector.CustomCamera = null;
            }
        }
    }
}
