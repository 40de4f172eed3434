/*
 * Scene0005 runs one game scene and the hole caps placed in it. On entering, the scene creates the
 * key-card robot's controller and the alarm cue, and subscribes to story and navigation events.
 * Each frame it then fires one-shot dialogs, drives Vee along scripted paths during two cut
 * scenes, applies the results of the number-panel and junction-box mini-games, and decides who
 * owns the custom camera. The mini-game forms are opened by the interaction handler and read back
 * by the per-frame update once they close. HoleCap slides an object along world Z using Perlin
 * noise until it is repaired, flashing light, particles and a sound whenever it snaps shut.
 */
using System;
using System.Collections.Generic;
using SyroZo.Utilities;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.ContentObjects;

using SyroZo.Utilities.Core;
using FreedomQuest.Common.Services;

using FreedomQuest.Common.Entities;

using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Story;
using FreedomQuest.Common.UI;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.NoiseGeneration;
using Tools.ContentObjects.ParticleObjectsPipeline;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Common.Navigation;
using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Episode101.MiniGames;
using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Episode101.Scenes
{  
    internal class Scene0005 : BaseScene
    {
        /// <summary>
        /// Names of scene variables used as one-shot flags. Setting a dialog flag keeps that dialog
        /// from playing again, and setting the alarm flag starts the per-frame alarm playback in
        /// OnUpdate.
        /// </summary>
        private const string Dialog0054PlayedVariableName = "Dialog0054Played";
        private const string Dialog0097PlayedVariableName = "Dialog0097Played";
        private const string Dialog0099PlayedVariableName = "Dialog0099Played";
        private const string Dialog0104PlayedVariableName = "Dialog0104Played";
        private const string alaramActivatedVariableName = "AlarmActivated";
        
        private SoundCue alarmSound;
        private FlyingRobotWithKeyCardController flyingRobot2Navigator;
        private Scene0005IntroCamera introCamera;
        private Scene0005Fan fan;

        /// <summary>
        /// Seconds left before OnUpdate releases the custom camera and re-enables interactions. It
        /// is set to 2 after a correct panel entry and to 5 after a fan change, and it only counts
        /// down while there is no intro camera and the robot is not using the ATM with Vee.
        /// </summary>
        private float timeForCustomCamera;

        /// <summary>
        /// Set true when CutScene0011 starts and false when it ends. While it is set,
        /// SynchVeeForScene0011 positions Vee from cutScene0011Time, the seconds elapsed since the
        /// start.
        /// </summary>
        private bool cutScene0011;
        private float cutScene0011Time;

        /// <summary>
        /// Same pattern as cutScene0011, for CutScene0012 and SynchVeeForScene0012.
        /// </summary>
        private bool cutScene0012;
        private float cutScene0012Time;

        /// <summary>
        /// Key sequence handed to NumberPanelForm as the correct entry: 2, 1, 5, 1.
        /// </summary>
        private NumberPanelButtons[] combination = new NumberPanelButtons[]{NumberPanelButtons.Button2, NumberPanelButtons.Button1,
                                                                           NumberPanelButtons.Button5, NumberPanelButtons.Button1};
        /// <summary>
        /// Set when the matching mini-game opens, polled each frame until IsClosed, then set back
        /// to null so its result is applied exactly once.
        /// </summary>
        private NumberPanelForm numberPanel;
        private HallJunctionBoxForm junctionBox;

        public Scene0005(string sceneId)
            :base(sceneId)
        {
        }        

        /// <summary>
        /// Base preparation runs first, so Characters, Locators and SceneGameObjects are read only
        /// after it returns.
        /// </summary>
        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            // The controller is built on each entry and takes the robot through an as-cast; if
            // FlyingRobot2 is not a FlyingRobotWithKeyCard, it receives null.
            flyingRobot2Navigator = new FlyingRobotWithKeyCardController(Characters["FlyingRobot2"] as FlyingRobotWithKeyCard, this, GameServices, GameStateManager);

            // The patrol path only starts while the robot still holds the card. Once Vee has taken
            // it (see VeeGotKeyCard), re-entering leaves the robot idle.
            if ((Characters["FlyingRobot2"] as FlyingRobotWithKeyCard).HasKeyCard)
            {
                flyingRobot2Navigator.RunBehaviorFromStart(CharacterBehaviors["Robot2Path"]);
            }

            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }

            // Each handler unsubscribes itself the first time it fires while another scene is
            // current.
            GameStateManager.StoryManager.CutSceneEnded += OnCutSceneEnded;
            GameStateManager.StoryManager.CutSceneStarted += OnCutSceneStarted;
            GameStateManager.StoryManager.DialogEnded += OnDialogEnded;

            fan = SceneGameObjects["Scene0005_Fan"] as Scene0005Fan;

            GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;

            // The cue is created with a null emitter and full volume. OnUpdate plays it while the
            // alarm variable is set.
            alarmSound = new SoundCue("Effects - BaseAlarm", null, GameServices.AudioServices);
            alarmSound.Volume = 1f;

        }

        /// <summary>
        /// Every cut scene here uses the same bookmark, whatever cutSceneId is passed.
        /// </summary>
        public override IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            return CameraBookmarks["CutSceneCamera"];
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // While the intro camera exists it is ticked here, and it also owns CustomCamera,
            // which is why the camera logic below is skipped in that case.
            if (introCamera != null)
            {
                introCamera.Update(elapsedTime);
            }

            // Falling below Y = -5 sets health to zero. The PlayerIsDead guard stops this from
            // repeating once the player is dead.
            if (!PlayerIsDead && Characters.PlayerCharacter.PhysicalCharacter.RigidBody.Position.Y < -5f)
            {
                Characters.PlayerCharacter.GameplayProperties.Health = 0;
            }

            DoDialogs();

            DoCutScenes(elapsedTime);

            DoNumberPanel();

            DoJunctionBox();

            // While the robot uses the ATM with Vee, the camera is pinned and interactions stay
            // off. Otherwise the timer runs down, and once it reaches zero CustomCamera is cleared
            // on every frame. A camera set by DoNumberPanel or DoJunctionBox therefore lasts only
            // as long as its timer, for example 5 seconds for the fan camera.
            if (introCamera == null)
            {
                if (flyingRobot2Navigator.IsUsingATMVee)
                {
                    GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["CutScene0013Camera"];
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                }
                else
                {
                    timeForCustomCamera -= elapsedTime;

                    if (timeForCustomCamera <= 0)
                    {
                        GameStateManager.CameraDirector.CustomCamera = null;
                        GameStateManager.NavigationManager.InteractionsEnabled = true;
                    }
                }
            }

            // The cue is played on every frame while the variable is set. The variable is set when
            // Dialog0127 ends.
            if (Variables.IsVariableSet(alaramActivatedVariableName))
            {
                alarmSound.Play();
            }
        }

        /// <summary>
        /// Each trigger sets its variable before calling PlayDialog, so the condition is false on
        /// the next frame and the dialog plays once. Dialog0054 also requires IsFirstTime and
        /// installs the intro camera. OnDialogEnded moves that camera on for Dialog0058 and removes
        /// it for Dialog0059.
        /// </summary>
        private void DoDialogs()
        {
            if (!Variables.IsVariableSet(Dialog0054PlayedVariableName) && IsFirstTime)
            {
                Variables.SetVariable(Dialog0054PlayedVariableName);

                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0054"] as DialogProperties);

                introCamera = new Scene0005IntroCamera(GameStateManager);
                GameStateManager.CameraDirector.CustomCamera = introCamera;
            }

            // Proximity triggers: each fires when the player is within 3 units of its locator.
            if (!Variables.IsVariableSet(Dialog0097PlayedVariableName) && IsNearDialog0097Location)
            {
                Variables.SetVariable(Dialog0097PlayedVariableName);
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0097"] as DialogProperties);
            }

            if (!Variables.IsVariableSet(Dialog0099PlayedVariableName) && IsNearDialog0099Location)
            {
                Variables.SetVariable(Dialog0099PlayedVariableName);
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0099"] as DialogProperties);
            }

            if (!Variables.IsVariableSet(Dialog0104PlayedVariableName) && IsNearDialog0104Location)
            {
                Variables.SetVariable(Dialog0104PlayedVariableName);
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0104"] as DialogProperties);
            }
        }

        private void DoCutScenes(float elapsedTime)
        {
            // The robot is stopped rather than updated while either scripted cut scene runs, so it
            // cannot move during Vee's animation.
            if (!cutScene0011 && !cutScene0012)
            {
                flyingRobot2Navigator.Update(elapsedTime);
            }
            else
            {
                flyingRobot2Navigator.Stop();
            }

            if (cutScene0011)
            {
                SynchVeeForScene0011(elapsedTime);
            }

            if (cutScene0012)
            {
                SynchVeeForScene0012(elapsedTime);
            }
        }

        /// <summary>
        /// A correct entry swaps the junction box to its activated item and the panel to its
        /// deactivated one. The panel then no longer matches the ActivatedNumberPanel interaction,
        /// while the junction box now opens its mini-game. The junction-box camera is shown for 2
        /// seconds. A wrong entry only clears the field, so the panel can be used again.
        /// </summary>
        private void DoNumberPanel()
        {
            if (numberPanel != null && numberPanel.IsClosed)
            {
                if (numberPanel.EnteredCombinationIsCorrect)
                {
                    ReplaceItem("JunctionBoxDeactivated", "JunctionBoxActivated");
                    ReplaceItem("ActivatedNumberPanel", "DeactivatedNumberPanel");
                    GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["JunctionBoxCamera"];
                    GameStateManager.NavigationManager.InteractionsEnabled = false;
                    timeForCustomCamera = 2f;
                }

                numberPanel = null;
            }
        }

        private void DoJunctionBox()
        {
            if (junctionBox != null && junctionBox.IsClosed)
            {
                // Each fan choice sets TargetSpeed to 1 (CCW), 0 (stopped) or -1 (CW) and shows
                // the fan camera for 5 seconds with a dialog. BackButton and TimeOut only play a
                // dialog. Any other reason throws an ApplicationException.
                switch (junctionBox.ExitReason)
                {
                    case HallJunctionBoxForm.ExitReasons.FanCCW:
                        fan.TargetSpeed = 1f;
                        GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["FanCamera"];
                        GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 5f;
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0131"] as DialogProperties);
                        break;
                    case HallJunctionBoxForm.ExitReasons.FanStopped:
                        fan.TargetSpeed = 0f;
                        GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["FanCamera"];
                        GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 5f;
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0134"] as DialogProperties);
                        break;
                    case HallJunctionBoxForm.ExitReasons.FanCW:
                        fan.TargetSpeed = -1f;
                        GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["FanCamera"];
                        GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 5f;
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0131"] as DialogProperties);
                        break;
                    case HallJunctionBoxForm.ExitReasons.BackButton:
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0132"] as DialogProperties);
                        break;

                    case HallJunctionBoxForm.ExitReasons.TimeOut:
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0133"] as DialogProperties);                        
                        break;

                    default:
                        throw new ApplicationException("Invalid exit reason.");
                                        
                }
                junctionBox = null;
            }
        }

        /// <summary>
        /// CutScene0011 timeline for Vee: 0–3.1 s on Tag's shoulder, 3.1–3.3 s blended to the hand,
        /// 3.3–4.3 s in the hand, 4.3–4.8 s blended into the ATM locator, then held there. Vee is
        /// enabled with physics off for the whole scene, so only this code moves it.
        /// </summary>
        private void SynchVeeForScene0011(float elapsedTime)
        {
            cutScene0011Time += elapsedTime;

            //Vee
            (Vee as GameEntity).ThisEnabled = true;
            (Vee as IPickableObject).PhysicsMode = PhysicsModes.Off;

            Matrix veeTransformation = Matrix.Identity;

            Tag tag = Characters["Tag"] as Tag;

            if (cutScene0011Time < 3.1f)
            {
                veeTransformation = tag.SpecialLocators.CharacterOnShoulderLocator.WorldTransformation;
            }
            else if (cutScene0011Time < 3.3f)
            {
                // The blend weight runs from 0 to 1 across the 0.2 s window. For example, at 3.2 s
                // the weight is (3.2 - 3.1) / 0.2 = 0.5, halfway from shoulder to hand.
                float lerpValue = (cutScene0011Time - 3.1f) / 0.2f;

                Matrix onShoulderTransformation = tag.SpecialLocators.CharacterOnShoulderLocator.WorldTransformation;
                Matrix onHandTransformation = GetObjectInHandTransformation(Vee, tag);

                // Matrix.Lerp mixes the matrices element by element, so the result is passed
                // through GetTransformationWithoutScale, which sets the decomposed scale to 1.
                veeTransformation = Matrix.Lerp(onShoulderTransformation, onHandTransformation, lerpValue);
            }
            else if (cutScene0011Time < 4.3f)
            {
                veeTransformation = GetObjectInHandTransformation(Vee, tag);
            }
            else if (cutScene0011Time < 4.8f)
            {
                // At 4.55 s the weight is (4.55 - 4.3) / 0.5 = 0.5, halfway from hand to ATM.
                float lerpValue = (cutScene0011Time - 4.3f) / 0.5f;
                Matrix bodyTransformation = GetObjectInHandTransformation(Vee, tag);
                Matrix veeInAtcTransformation = Locators["VeeInATMLocation"].WorldTransformation;
                veeTransformation = Matrix.Lerp(bodyTransformation, veeInAtcTransformation, lerpValue);
            }
            else
            {
                veeTransformation = Locators["VeeInATMLocation"].WorldTransformation;
            }

            Vee.WorldTransformation = GetTransformationWithoutScale(veeTransformation);
        }

        /// <summary>
        /// CutScene0012 reverses the CutScene0011 path: 0–2.4 s at the ATM locator, 2.4–2.8 s
        /// blended to the hand, 2.8–4.0 s in the hand, 4.0–4.3 s blended to the shoulder, then held
        /// on the shoulder.
        /// </summary>
        private void SynchVeeForScene0012(float elapsedTime)
        {
            cutScene0012Time += elapsedTime;

            //Vee
            (Vee as GameEntity).ThisEnabled = true;
            (Vee as IPickableObject).PhysicsMode = PhysicsModes.Off;

            Matrix veeTransformation = Matrix.Identity;

            Tag tag = Characters["Tag"] as Tag;


            if (cutScene0012Time < 2.4f)
            {
                veeTransformation = Locators["VeeInATMLocation"].WorldTransformation;
            }
            else if (cutScene0012Time < 2.8f)
            {
                float lerpValue = (cutScene0012Time - 2.4f) / 0.4f;

                // The start point of this blend is the ATM locator, as in the first branch.
                Matrix onShoulderTransformation = Locators["VeeInATMLocation"].WorldTransformation;
                Matrix onHandTransformation = GetObjectInHandTransformation(Vee, tag);

                veeTransformation = Matrix.Lerp(onShoulderTransformation, onHandTransformation, lerpValue);
            }
            else if (cutScene0012Time < 4.0f)
            {
                veeTransformation = GetObjectInHandTransformation(Vee, tag);
            }
            else if (cutScene0012Time < 4.3f)
            {
                // At 4.15 s the weight is (4.15 - 4) / 0.3 = 0.5.
                float lerpValue = (cutScene0012Time - 4f) / 0.3f;

                Matrix bodyTransformation = GetObjectInHandTransformation(Vee, tag);
                Matrix onShoulderTransformation = tag.SpecialLocators.CharacterOnShoulderLocator.WorldTransformation;
                veeTransformation = Matrix.Lerp(bodyTransformation, onShoulderTransformation, lerpValue);
            }
            else
            {
                veeTransformation = tag.SpecialLocators.CharacterOnShoulderLocator.WorldTransformation;
            }

            Vee.WorldTransformation = GetTransformationWithoutScale(veeTransformation);
        }

        /// <summary>
        /// Multiplying by the inverse pickup offset places the object so that its pickup point sits
        /// on the character's hand locator. The result is then rebuilt from rotation and
        /// translation only, and the decomposed scale is discarded.
        /// </summary>
        private Matrix GetObjectInHandTransformation(IPickableObject pickableObject, Character character)
        {
            Matrix veeTransformation = Matrix.Invert(pickableObject.PickupOffset) * character.SpecialLocators.CharacterInHandLocator.WorldTransformation;

            Vector3 tagTranslation, veeScale;
            Quaternion tagRotation;

            veeTransformation.Decompose(out veeScale, out tagRotation, out tagTranslation);
            Matrix rotation = Matrix.CreateFromQuaternion(tagRotation);
            rotation.Translation = tagTranslation;

            return rotation;
        }

        /// <summary>
        /// Decomposes the matrix, forces scale to 1 and returns the recomposed matrix.
        /// </summary>
        private Matrix GetTransformationWithoutScale(Matrix transformation)
        {
            TransformationMatrixDecomposer transDecomp = new TransformationMatrixDecomposer(transformation, true);            
            transDecomp.Scale = new Vector3(1f);
            return transDecomp.Transformation;
        }

        /// <summary>
        /// Ids are upper-cased before matching, so the case of the id does not matter, and unknown
        /// ids are ignored. Starting CutScene0011 makes Tag drop whatever is in hand and resets the
        /// timeline clock to zero.
        /// </summary>
        private void OnCutSceneStarted(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.CutSceneStarted -= OnCutSceneStarted;
                return;
            }

            switch (e.CutSceneId.ToUpper())
            {
                case "CUTSCENE0011":
                    cutScene0011 = true;
                    cutScene0011Time = 0f;
                    Characters["Tag"].ObjectInHandManager.Drop(this, 0f);
                    break;
                case "CUTSCENE0012":
                    cutScene0012 = true;
                    cutScene0012Time = 0f;
                    break;                
            }
        }

        /// <summary>
        /// Dialog0058 moves the intro camera to its portal view. Dialog0059 removes it and releases
        /// CustomCamera, which lets OnUpdate's camera logic run again. Dialog0127 sets the alarm
        /// variable.
        /// </summary>
        private void OnDialogEnded(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.DialogEnded -= OnDialogEnded;
                return;
            }

            switch (e.DialogId.ToUpper())
            {
                case "DIALOG0058":
                    if (introCamera != null)
                    {
                        introCamera.GoToPortalView();
                    }
                    break;
                case "DIALOG0059":
                    if (introCamera != null)
                    {
                        introCamera = null;
                        GameStateManager.CameraDirector.CustomCamera = null;
                    }
                    break;

                case "DIALOG0127":
                    Variables.SetVariable(alaramActivatedVariableName);
                    break;
            }
        }        

        /// <summary>
        /// Ending CutScene0011 disables Vee. Ending CutScene0012 moves Vee from the scene
        /// characters into Tag's inventory.
        /// </summary>
        private void OnCutSceneEnded(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.CutSceneEnded -= OnCutSceneEnded;
                return;
            }

            switch (e.CutSceneId.ToUpper())
            {
                case "CUTSCENE0011":
                    cutScene0011 = false;
                    (Vee as GameEntity).ThisEnabled = false;
                    break;

                case "CUTSCENE0012":
                    cutScene0012 = false;

                    // Vee is held in a local before removal, so the same instance that leaves
                    // Characters is the one added to the inventory.
                    Vee vee = Vee;
                    Characters.Remove(vee);
                    Characters["Tag"].GameplayProperties.ObjectsInInventory.Add(vee);

                    // The key card is granted only when the robot no longer has it and Tag does
                    // not already own one, so it cannot be duplicated. The card goes into Tag's
                    // hand, option Dialog0135 is disabled, Dialog0126 plays and the ATM item is
                    // swapped.
                    if (VeeGotKeyCard && !TagHasKeycard)
                    {
                        Characters["Tag"].ObjectInHandManager.PutObjectInHand(GameServices.GameEntityFactory.CreateItem("PortalKeyCard"), this);
                        DisableDialogOption("Dialog0135");
                        GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0126"] as DialogProperties);
                        ReplaceItem("ATMNormal", "ATMNormalFinal");
                    }

                    break;

                case "CUSCENE0013":
                    cutScene0011 = false;
                    break;
            }
        }

        /// <summary>
        /// Only UseObjectInWorld interactions on Item objects are handled, switched on the item id.
        /// </summary>
        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            if (e.Interaction == Interactions.UseObjectInWorld)
            {
                Item item = e.InteractableObject as Item;

                if (item != null)
                {
                    switch (item.ItemProperties.Id)
                    {
                        case "ActivatedNumberPanel":
                            // The panel needs a tablet in inventory or in hand, otherwise
                            // Dialog0103 plays instead. ExitOnInvalidEntry closes the form on a
                            // wrong entry, and DoNumberPanel then treats it as incorrect.
                            if (PlayerHasTablet)
                            {
                                numberPanel = new NumberPanelForm(GameServices, combination, false);
                                numberPanel.ExitOnInvalidEntry = true;
                                MiniGameForm = numberPanel;
                            }
                            else
                            {
                                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0103"] as DialogProperties);
                            }
                            break;

                        case "JunctionBoxActivated":
                            // Assigning MiniGameForm hands the form to the base scene.
                            // DoJunctionBox reads its ExitReason after it closes.
                            junctionBox = new HallJunctionBoxForm(GameServices);                            
                            MiniGameForm = junctionBox;
                            break;

                        default:
                            break;
                    }
                }
            }
        }
        

        /// <summary>
        /// Derived only from the robot no longer holding its card. Nothing else checks where the
        /// card went.
        /// </summary>
        private Boolean VeeGotKeyCard
        {
            get
            {
                return !(Characters["FlyingRobot2"] as FlyingRobotWithKeyCard).HasKeyCard;
            }
        }

        /// <summary>
        /// Checks Tag's inventory only, not Tag's hand.
        /// </summary>
        private Boolean TagHasKeycard
        {
            get
            {
                return Characters["Tag"].ObjectsInInventoryManager.HasObject("PortalKeyCard");
            }
        }

        private Boolean PlayerIsDead
        {
            get
            {
                return Characters.PlayerCharacter.GameplayProperties.IsDead;
            }
        }

        /// <summary>
        /// Euclidean distance including height, with a 3-unit radius around Blockade1Location. The
        /// Dialog0104 check below uses Blockade2Location.
        /// </summary>
        private Boolean IsNearDialog0097Location
        {
            get
            {
                Vector3 locationPosition = Locators["Blockade1Location"].WorldTransformation.Translation;
                Vector3 characterPosition = Characters.PlayerCharacter.WorldTransformation.Translation;

                return Vector3.Distance(locationPosition, characterPosition) < 3f;
            }
        }


        private Boolean IsNearDialog0099Location
        {
            get
            {
                Vector3 locationPosition = Locators["Dialog0099Location"].WorldTransformation.Translation;
                Vector3 characterPosition = Characters.PlayerCharacter.WorldTransformation.Translation;

                return Vector3.Distance(locationPosition, characterPosition) < 3f;
            }
        }

        private Boolean IsNearDialog0104Location
        {
            get
            {
                Vector3 locationPosition = Locators["Blockade2Location"].WorldTransformation.Translation;
                Vector3 characterPosition = Characters.PlayerCharacter.WorldTransformation.Translation;

                return Vector3.Distance(locationPosition, characterPosition) < 3f;
            }
        }

        /// <summary>
        /// The tablet counts if it is in the player's inventory or is the object currently in hand.
        /// </summary>
        private Boolean PlayerHasTablet
        {
            get
            {
                Character character = Characters.PlayerCharacter;

                if (character.ObjectsInInventoryManager.HasObject("Tablet"))
                {
                    return true;
                }                
                else if (character.ObjectInHandManager.ObjectId == "Tablet")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    /// <summary>
    /// A cap that slides along world Z by up to its own model length. Noise drives it while
    /// unrepaired, and repair closes it steadily.
    /// </summary>
    internal class HoleCap : SceneGameObject
    {
        private AdvancedNoiseGenerator noiseGenerator;        
        private float length;
        private MultiInstanceSoundCue shuttingSound;
        private SimpleAudioEmitter audioEmitter;
        private ParticleObject particle;
        private PointLightSceneNode light;
        /// <summary>
        /// Rest pose captured on the first update. Every frame's position is rebuilt from it, so
        /// offsets never accumulate.
        /// </summary>
        private Matrix defaultTransformation;

        /// <summary>
        /// currentOffset is the distance, from 0 to length, subtracted from the rest Z.
        /// maxOffsetAfterLastSoundPlay is the peak opening since the last shut.
        /// timeFromLastSoundPlay times the 0.1 s flash.
        /// </summary>
        private float currentOffset;
        private float maxOffsetAfterLastSoundPlay;
        private float timeFromLastSoundPlay;

        private Boolean firstUpdate = true;

        public HoleCap(GameObjectData data, GameServices gameServices)
            :base(data, gameServices)
        {
            // The model's bounding volume must be an axis-aligned box. Its Z extent becomes the
            // travel length; for example, a box from Z -0.5 to 0.5 gives a length of 1.
            BoundingBox bb = (GraphicalObject.ModelSceneNode.BoundingVolume as AxisAlignedBoundingBoxVolume).BoundingBox;
            Vector3 boundingBoxSize = bb.Max - bb.Min;

            length = boundingBoxSize.Z;

            noiseGenerator = new AdvancedNoiseGenerator(new PerlinNoiseGenerator());
            noiseGenerator.Frequency = 4.0f;            
            // With an amplitude of twice the length, many samples fall outside 0..length and are
            // clamped, so the cap can sit fully shut or fully open.
            noiseGenerator.Amplitude = length * 2f;
            noiseGenerator.Octaves = 1;
            noiseGenerator.Persistence = 0.4f;
            
            audioEmitter = new SimpleAudioEmitter();
            shuttingSound = new MultiInstanceSoundCue("Effects - MetalDoor Shut", audioEmitter, gameServices.AudioServices);
            shuttingSound.Volume = 1;

            // Only the first particle and the first light are kept, since both loops break after
            // one item. The effects start switched off.
            foreach (var p in GraphicalObject.Particles)
            {
                particle = p.Value;
                particle.Power = 0f;
                break;
            }

            foreach (var l in GraphicalObject.Lights)
            {
                light = l.Value;
                light.Intensity = 0f;
                break;
            }
        }

        public Matrix DefaultTransformation
        {
            get
            {
                return defaultTransformation;
            }
        }

        public Boolean IsRepaired
        {
            get;
            set;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            // The rest pose and emitter position are taken on the first update rather than in the
            // constructor, so placement done after construction is included.
            if (firstUpdate)
            {
                defaultTransformation = WorldTransformation;
                audioEmitter.Position = WorldTransformation.Translation;
                base.OnUpdate(elapsedTime);
                firstUpdate = false;
            }

            // Once repaired, the offset grows by elapsed seconds, that is 1 unit per second, until
            // it reaches length. For example, a cap of length 1.2 finishes moving after 1.2 s,
            // with its effects held off.
            if (IsRepaired)
            {
                if (currentOffset < length)
                {
                    currentOffset += elapsedTime;

                    if (currentOffset > length)
                    {
                        currentOffset = length;
                    }
                }

                light.Intensity = 0f;
                particle.Power = 0f;
            }
            else
            {
                // Phase advances equally on all three axes, and the Z component of the sample
                // taken at the origin, clamped to 0..length, becomes the offset.
                noiseGenerator.Phase += new Vector3(elapsedTime);
                currentOffset = MathHelper.Clamp((float)noiseGenerator.GetSample(Vector3.Zero).Z, 0f, length);

                if (currentOffset > maxOffsetAfterLastSoundPlay)
                {
                    maxOffsetAfterLastSoundPlay = currentOffset;
                }

                timeFromLastSoundPlay += elapsedTime;

                // The light and particles from a shut stay on for just over 0.1 s.
                if (timeFromLastSoundPlay > 0.1f)
                {
                    light.Intensity = 0f;
                    particle.Power = 0f;
                }

                // A shut counts only after the cap has opened to at least 10% of its length and
                // then fallen to 3% or less. With length 1, the cap must pass 0.1 and then drop to
                // 0.03. Resetting the peak to 0 keeps it from triggering again until it reopens.
                if (maxOffsetAfterLastSoundPlay >= length * 0.1f &&
                    currentOffset <= length * 0.03f)
                {
                    shuttingSound.PlayNewInstance();
                    particle.Power = 1f;
                    light.Intensity = 1f;
                    timeFromLastSoundPlay = 0f;
                    maxOffsetAfterLastSoundPlay = 0f;
                }
            }

            Matrix transformation = defaultTransformation;
            
            Vector3 translation = transformation.Translation;
            translation.Z -= currentOffset;
            transformation.Translation = translation;

            WorldTransformation = transformation;

            // The base update runs only on the first frame and after repair.
            if(IsRepaired)
            {
                base.OnUpdate(elapsedTime);
            }
        }
    }
}
