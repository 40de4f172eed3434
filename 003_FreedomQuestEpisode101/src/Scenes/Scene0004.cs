/*
 * Runs the prison-rescue room. It keeps Vee from leaving toward Scene0005 and lets the player
 * enter, on the ActivatedNumberPanel, the code read from Scene0003's saved state. A correct code
 * frees Tag and makes Tag the player character. Interaction events open the number panel, while
 * OnUpdate polls the panel, a timer and timestamped scene variables to run each step a set time
 * after the previous one. The variables CorrectCodeEntered, TagRescued and TagRescuedSpeech mark
 * the stages, so each step fires once: the code is accepted, a second later Tag is freed, and more
 * than a second after that a closing dialog plays.
 */
using System.Collections.Generic;
using SyroZo.UI;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Services;
using SyroZo.Utilities;
using Microsoft.Xna.Framework;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using Tools.GameTypes.GameScenes;
using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Scenes;
using SyroZo.Utilities.Core;
using SyroZo.ContentObjects;
using Microsoft.Xna.Framework.Graphics;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.SaveLoad;
using Tools.GameTypes.Story;
using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Episode101.Items;
using SyroZo.Audio;
using FreedomQuest.Episode101.MiniGames;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0004 : BaseScene
    {
        const string correctCodeEnteredVariableName = "CorrectCodeEntered";
        const string tagRescuedVariableName = "TagRescued";
        const string tagRescuedSpeechVariableName = "TagRescuedSpeech";

        /// <summary>
        /// The entry Vee tried to use toward Scene0005; its entering transformation is where Vee is
        /// put back.
        /// </summary>
        SceneEntryNode avoidedSceneEntry;
        /// <summary>
        /// Counts failed code attempts in this object only, not in Variables.
        /// </summary>
        int numberOfWrongAnswers;

        NumberPanelForm numberPanel;

        /// <summary>
        /// Seconds since a blocked exit began; null means no return sequence is running.
        /// </summary>
        float? veeAvoidExitTime = null;

        public Scene0004(string sceneId)
            :base(sceneId)
        {
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            // Subscribed on every entry, which makes a new scene; the handler lets go once this
            // scene is no longer the current one.
            GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;
            
            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }
        }

        /// <summary>
        /// Refuses an otherwise allowed exit to Scene0005 by Vee. The first such attempt starts a
        /// one-second sequence, and further attempts while it runs are refused without restarting
        /// it.
        /// </summary>
        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            bool result = base.CheckForExiting(sceneExitingData);
            if (result)
            {
                if (Characters.PlayerCharacter == Vee && sceneExitingData.UsedSceneEntryProperties.ExitSceneId == "Scene0005")
                {
                    if (veeAvoidExitTime == null)
                    {
                        GameStateManager.CameraDirector.GameCamera.FadeOut(0.5f);
                        avoidedSceneEntry = sceneExitingData.UsedSceneEntryProperties;
                        GameStateManager.NavigationManager.InteractionsEnabled = false;

                        veeAvoidExitTime = 0;
                    }

                    return false;
                }

                return result;
            }

            return result;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // After a 0.5 s fade-out, Vee is placed back at the entry's entering transformation
            // and the camera is reset, repeated every frame until 1 s. At that point the screen
            // fades in, Dialog0042 plays and interactions return.
            if (veeAvoidExitTime.HasValue)
            {
                veeAvoidExitTime += elapsedTime;
                if (veeAvoidExitTime.Value > 0.5f)
                {
                    Vee.ThisEnabled = false;
                    Vee.WorldTransformation = GetCharacterEnteringTransformation(avoidedSceneEntry, Vee);
                    Vee.ThisEnabled = true;

                    GameStateManager.CameraDirector.ResetPlayerCamera();
                    GameStateManager.CameraDirector.PlayerCamera.Update(0);
                }
                if (veeAvoidExitTime.Value >= 1)
                {
                    veeAvoidExitTime = null;

                    GameStateManager.CameraDirector.GameCamera.FadeIn(0.5f);
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0042"] as DialogProperties);
                    GameStateManager.NavigationManager.InteractionsEnabled = true;

                    veeAvoidExitTime = null;
                }
            }

            // Handles a closed panel once, because numberPanel is cleared afterwards. Wrong codes
            // play Dialog0044, then Dialog0045, then Dialog0046 for the third and every later
            // miss.
            if (Variables.IsVariableSet(correctCodeEnteredVariableName) == false && numberPanel != null && numberPanel.IsClosed)
            {
                if (numberPanel.EnteredCombinationIsCorrect)
                    GetReadyForTagRescue();
                else
                {
                    numberOfWrongAnswers++;
                    if (numberOfWrongAnswers == 1)
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0044"] as DialogProperties);
                    else if (numberOfWrongAnswers == 2)
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0045"] as DialogProperties);
                    else if (numberOfWrongAnswers >= 3)
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0046"] as DialogProperties);
                }

                numberPanel = null;
            }

            float timeStamp;
            // The code variable's timestamp makes the rescue wait 1 s, the length of the fade-out
            // started in GetReadyForTagRescue. Once TagRescued is set, the rescue does not repeat.
            if (Variables.IsVariableSet(tagRescuedVariableName) == false && Variables.IsVariableSet(correctCodeEnteredVariableName, out timeStamp))
            {
                if (Variables.TotalTime - timeStamp >= 1.0f)
                    RescueTagFromPrison();
            }

            // Plays Dialog0047 once, more than 1 s after the rescue, guarded by TagRescuedSpeech.
            if (Variables.IsVariableSet(tagRescuedVariableName, out timeStamp) && Variables.TotalTime - timeStamp > 1.0f && Variables.IsVariableSet(tagRescuedSpeechVariableName) == false)
            {
                Variables.SetVariable(tagRescuedSpeechVariableName);
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0047"] as DialogProperties);
            }
        }

        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            // Only using the ActivatedNumberPanel item opens the form. The new form replaces any
            // earlier numberPanel and becomes the scene's MiniGameForm, which OnUpdate then polls.
            if (e.Interaction == Interactions.UseObjectInWorld)
            {
                Item interactedItem = e.InteractableObject as Item;
                if (interactedItem != null && interactedItem.ItemProperties.Id == "ActivatedNumberPanel")
                {
                    NumberPanelButtons[] combination = GetRightCombination();

                    numberPanel = new NumberPanelForm(GameServices, combination, true);
                    MiniGameForm = numberPanel;
                }
            }
        }

        /// <summary>
        /// The correct digits come from the NumberPanelCode stored in Scene0003's AdditionalData,
        /// so this step depends on Scene0003 having saved that entry.
        /// </summary>
        private NumberPanelButtons[] GetRightCombination()
        {
            SceneState sceneState = GameStateManager.GameWorldState.ScenesState["Scene0003"];
            SaveDataNode dataNode = sceneState.AdditionalData["NumberPanelCode"];

            var result = new NumberPanelCode(dataNode);
            return result.Digits;
        }

        private void GetReadyForTagRescue()
        {
            numberPanel = null;

            // Adds the deactivated panel and gives it the active panel's transformation before
            // removing the active one, so the swap keeps the same place.
            Item activatedNumberPanel = Items["ActivatedNumberPanel"];
            if (activatedNumberPanel != null)
            {
                Item deactivatedNumberPanel = GameServices.GameEntityFactory.CreateItem("DeactivatedNumberPanel");
                Items.Add(deactivatedNumberPanel);
                deactivatedNumberPanel.WorldTransformation = activatedNumberPanel.WorldTransformation;

                Items.Remove(activatedNumberPanel);
            }

            GameServices.AudioServices.AudioManager.Play3DCue("Effects - LabDoorOpen", new AudioEmitter(Locators["PrisonDoorSoundLocation"].WorldTransformation.Translation));

            // Interactions stay off and the screen stays dark until RescueTagFromPrison turns them
            // back on and fades in. Setting the variable last records the timestamp OnUpdate
            // measures from.
            GameStateManager.NavigationManager.InteractionsEnabled = false;
            GameStateManager.CameraDirector.GameCamera.FadeOut(1);

            Variables.SetVariable(correctCodeEnteredVariableName);
        }

        private void RescueTagFromPrison()
        {
            // Takes Tag's saved state out of Scene0001's character list and loads it into a new
            // Tag here, so Scene0001's state no longer lists Tag.
            SceneState scene1State = GameStateManager.GameWorldState.ScenesState["Scene0001"];
            SaveDataNode tagSubNode = null;
            foreach (SaveDataNode subNode in scene1State.CharactersState)
            {
                if (subNode.Name == "Tag")
                {
                    tagSubNode = subNode;
                    break;
                }
            }

            scene1State.CharactersState.Remove(tagSubNode);

            Tag tag = GameServices.GameEntityFactory.CreateCharacter("Tag") as Tag;
            tag.LoadFromSavedData(tagSubNode);
            Characters.Add(tag);
            Characters.PlayerCharacter = tag;

            tag.WorldTransformation = Locators["TagPositionAfterRescue"].WorldTransformation;

            // Tag holds Vee and Vee is made unplayable, so control passes from Vee to Tag.
            tag.ObjectInHandManager.PutObjectInHand(Vee, this);
            Vee.GameplayProperties.IsPlayable = false;

            GameStateManager.NavigationManager.InteractionsEnabled = true;
            GameStateManager.CameraDirector.GameCamera.FadeIn(1);
            GameServices.AudioServices.AudioManager.Play3DCue("Effects - LabDoorClose", new AudioEmitter(Locators["PrisonDoorSoundLocation"].WorldTransformation.Translation));

            Variables.SetVariable(tagRescuedVariableName);

            Items.Remove(Items["TagPrisonDoor"]);
        }

        /// <summary>
        /// A fixed-position emitter for one-shot 3D cues at the prison door locator. It never
        /// moves, so its velocity is zero and forward and up are the standard axes.
        /// </summary>
        private class AudioEmitter : IAudioEmitter
        {
            public AudioEmitter(Vector3 position)
            {
                this.position = position;
            }

            Vector3 position;

            Vector3 IAudioEmitter.Forward
            {
                get { return Vector3.Forward; }
            }

            Vector3 IAudioEmitter.Position
            {
                get { return position; }
            }

            Vector3 IAudioEmitter.Up
            {
                get { return Vector3.Up; }
            }

            Vector3 IAudioEmitter.Velocity
            {
                get { return Vector3.Zero; }
            }
        }
    }
}
