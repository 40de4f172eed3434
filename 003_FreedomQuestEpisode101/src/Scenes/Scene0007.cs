/*
 * Runs one room of the game: its portal door, safe door, power cable, portal window and their
 * mini-game panels. On each entry, PrepareForEntering binds the scene objects, resets their states
 * and subscribes to navigation and story events. Interaction events open the number panel, map or
 * junction box forms and keep a reference to each. OnUpdate polls those references each frame,
 * acts once when a form reports closed, and then clears it. Dialog events switch between the intro
 * and portal cameras. The end of CutScene0014 sets a flag that CheckForExiting turns into a portal
 * exit that ends the game.
 */
using System;
using System.Collections.Generic;
using SyroZo.ContentObjects.AnimationPipeline;
using FreedomQuest.Common;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;
using FreedomQuest.Common.UI;
using FreedomQuest.Episode101.MiniGames;
using FreedomQuest.Episode101.UI;
using SyroZo.ContentObjects;
using Microsoft.Xna.Framework;
using Tools.ContentObjects.GameObjectsPipeline;
using Tools.GameTypes.Story.StoryActions;
using Tools.GameTypes;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace FreedomQuest.Episode101.Scenes
{
    /// <summary>
    /// Represents the Backup Room of the control building.
    /// </summary>
    internal class Scene0007 : BaseScene
    {
        #region Fields (14)

        private Scene0007IntroCamera introCamera;
        private Scene0007PortalCamera portalCamera;
        private PortalDoor portalDoor;
        private PortalWindow portalWindow;
        private Scene0007_SafeDoor safeDoor;
        private Scene0007_CableParticle cableParticle;
        private float timeForCustomCamera;
        private bool isExitingThroughPortal;

        private float cutSceneTime;
        private bool cutSceneDialogPlayed;

        private NumberPanelForm numberPanel;
        private PortalMapForm portalMapForm;
        private PortalJunctionBoxForm junctionBox;

        private bool cutScene0014;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the Scene0007 class.
        /// </summary>
        /// <param name="sceneId">The scene's ID.</param>
        public Scene0007(string sceneId)
            : base(sceneId)
        {
        }

        #endregion Constructors

        #region Methods (16)

        public override void PrepareForEntering(FreedomQuest.Common.Scenes.SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);
            // These lookups use "as" casts, and the lines below dereference the results without
            // checks. So each key must exist and hold an object of the named type.
            portalDoor = this.SceneGameObjects["Scene0006_PortalDoor"] as PortalDoor;
            portalWindow = this.SceneGameObjects["Scene0007_PortalWindow"] as PortalWindow;
            safeDoor = this.SceneGameObjects["Scene0007_SafeDoor"] as Scene0007_SafeDoor;
            cableParticle = this.SceneGameObjects["Scene0007_CableParticle"] as Scene0007_CableParticle;

            // Runs on every entry, not only the first, so the room always starts with the portal
            // door open, the portal off, the safe closed and the cable unpowered. The safe door
            // needs its Scene set here because its OnUpdate reads Scene.Items.
            portalDoor.DoorState = DoorState.Opened;
            portalWindow.IsPortalActivated = false;
            safeDoor.Scene = this;
            safeDoor.DoorState = DoorState.Closed;
            cableParticle.IsPowerActivated = false;

            // Vee may be missing from the scene. When present, it can't be thrown here and its
            // light casts no shadow.
            if (Vee != null)
            {
                Vee.CanBeThrown = false;
                Vee.LightCastsShadow = false;
            }

            // First-visit setup only: the map and the portal placeholder are hidden until later
            // steps enable them, and the intro camera takes over the view.
            if (this.IsFirstTime)
            {
                //Hide the portal map.
                Items["PortalMap"].ThisEnabled = false;

                this.GameStateManager.StoryManager.PlayDialog
                    (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0067"] as DialogProperties);

                //Hide the portal window place holder.
                Items["PortalWindowPlaceHolder"].ThisEnabled = false;

                // Kept in a field so OnUpdate can advance it and the dialog-end handler can
                // redirect it or drop it.
                introCamera = new Scene0007IntroCamera(this.GameStateManager);
                this.GameStateManager.CameraDirector.CustomCamera = introCamera;
            }

            // Each entry makes a new scene; a handler of a scene that is no longer the current one
            // lets go on its next event.
            this.GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;
            this.GameStateManager.StoryManager.CutSceneEnded += OnCutSceneEnded;
            this.GameStateManager.StoryManager.DialogStarted += OnDialogStarted;
            this.GameStateManager.StoryManager.DialogEnded += OnDialogEnded;
            this.GameStateManager.StoryManager.CutSceneStarted += OnCutSceneStarted;
        }

        /// <summary>
        /// The portal exit takes priority over the base class's exit check. It leaves by entry
        /// "12", takes the player character along and marks the game as ended.
        /// </summary>
        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            if (isExitingThroughPortal)
            {
                sceneExitingData.UsedSceneEntryProperties = this.Entries["12"].SceneEntryProperties;
                sceneExitingData.CharactersExitingTheScene.Add(this.Characters.PlayerCharacter);
                CheckForEndOfChapter(sceneExitingData);
                return true;
            }

            bool hasToExit = base.CheckForExiting(sceneExitingData);

            if (hasToExit)
            {
                // An exit toward Scene0009 is refused even when the base class reports one.
                if (sceneExitingData.UsedSceneEntryProperties.ExitSceneId == "Scene0009")
                {
                    return false;
                }

                return true;
            }
            else
                return false;
        }

        private void CheckForEndOfChapter(SceneExitingData sceneExitingData)
        {
            // Both values are set on every call, with no condition checked.
            sceneExitingData.GameEnded = true;
            sceneExitingData.GameEndedForm = new EndOfChapter1Form(this.GameServices);
        }

        public override IBasicCamera GetCutSceneCamera(string cutSceneId)
        {
            // Matches without regard to case. Any other cut scene gets no camera here.
            switch (cutSceneId.ToUpper())
            {
                case "CUTSCENE0014" :
                    return this.CameraBookmarks["CutSceneCamera"];
            }
            return null;
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // Both custom cameras advance every frame while they exist, whether or not they are
            // the active camera.
            if (introCamera != null)
            {
                introCamera.Update(elapsedTime);
            }

            if (portalCamera != null)
            {
                portalCamera.Update(elapsedTime);
            }

            DoJunctionBox();
            // Runs after DoJunctionBox, so a 3 s shot started this frame begins counting down in
            // the same frame.
            DoCustomCameras(elapsedTime);
            DoNumberPanel();

            if (portalMapForm != null && portalMapForm.IsClosed)
            {
                // The map form needs no follow-up, so it is only released once it closes.
                portalMapForm = null;
            }

            if (cutScene0014)
            {
                cutSceneTime += elapsedTime;
                // Dialog0085 plays once, 3 s after CutScene0014 starts. The flag blocks a repeat,
                // and cutScene0014 is never cleared here.
                if (cutSceneTime >= 3f && !cutSceneDialogPlayed)
                {
                    cutSceneDialogPlayed = true;
                    this.GameStateManager.StoryManager.PlayDialog
                        (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0085"] as DialogProperties);
                }
            }
        }

        private void DoJunctionBox()
        {
            if (junctionBox != null && junctionBox.IsClosed)
            {
                // Each closed form is handled exactly once, since the field is nulled below. The
                // three power routes each set both doors and the cable. Each then shows a
                // bookmarked camera for 3 s with interactions off, which DoCustomCameras undoes.
                switch (junctionBox.ExitReason)
                {
                    case PortalJunctionBoxForm.ExitReasons.PortalDoor:
                        portalDoor.DoorState = DoorState.Opening;
                        safeDoor.DoorState = DoorState.Closing;
                        cableParticle.IsPowerActivated = false;
                        DeactivateDestinationKeyPad();
                        this.GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["DoorCamera"];
                        this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 3f;
                        break;
                    case PortalJunctionBoxForm.ExitReasons.SafeDoor:
                        portalDoor.DoorState = DoorState.Closing;
                        safeDoor.DoorState = DoorState.Opening;
                        cableParticle.IsPowerActivated = false;
                        DeactivateDestinationKeyPad();
                        this.GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["SafeCamera"];
                        this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 3f;
                        break;
                    case PortalJunctionBoxForm.ExitReasons.Portal:
                        portalDoor.DoorState = DoorState.Closing;
                        safeDoor.DoorState = DoorState.Closing;
                        // Power must be on before ActivateDestinationKeyPad runs, because that
                        // method checks cableParticle.IsPowerActivated.
                        cableParticle.IsPowerActivated = true;
                        ActivateDestinationKeyPad();
                        this.GameStateManager.CameraDirector.CustomCamera = CameraBookmarks["CableCamera"];
                        this.GameStateManager.NavigationManager.InteractionsEnabled = false;
                        timeForCustomCamera = 3f;
                        break;
                    case PortalJunctionBoxForm.ExitReasons.BackButton:
                        this.GameStateManager.StoryManager.PlayDialog
                            (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0132"] as DialogProperties);
                        break;
                    case PortalJunctionBoxForm.ExitReasons.TimeOut:
                        this.GameStateManager.StoryManager.PlayDialog
                            (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0133"] as DialogProperties);
                        break;
                    default:
                        // Any exit reason not listed above stops the game with an exception.
                        throw new ApplicationException("Invalid exit reason.");
                }

                junctionBox = null;
            }
        }

        private void DoCustomCameras(float elapsedTime)
        {
            // A value of zero or less means no timed shot is running. After a shot ends, the timer
            // stays at or below zero until DoJunctionBox sets it again.
            if (timeForCustomCamera <= 0f)
                return;

            timeForCustomCamera -= elapsedTime;
            // For example, from 3 s at 1/60 s per frame, the bookmark camera stays for 180 frames.
            // Then the view returns to the default camera and interactions come back.
            if (timeForCustomCamera <= 0f)
            {
                this.GameStateManager.CameraDirector.CustomCamera = null;
                this.GameStateManager.NavigationManager.InteractionsEnabled = true;
            }
        }

        private void DoNumberPanel()
        {
            if (numberPanel != null && numberPanel.IsClosed)
            {
                // Reported index 1 of the combination list activates the portal, and any other
                // correct index only plays Dialog0076. An incorrect entry that closed the panel
                // plays Dialog0078. Closing without either plays nothing.
                if (numberPanel.EnteredCombinationIsCorrect)
                {
                    if (numberPanel.EnteredCorrectCombinationIndex == 1)
                    {
                        portalDoor.DoorState = DoorState.Closing;
                        // The junction box and the keypad are replaced by their deactivated items.
                        // Dialog0079 is the dialog whose start installs the portal camera in
                        // OnDialogStarted.
                        portalWindow.IsPortalActivated = true;


                        ReplaceItem("PortalJunctionBoxActivated", "PortalJunctionBoxDeactivated");
                        ReplaceItem("PortalDestinationKeyPad", "PortalKeyCardReaderDeactivated");

                        //Enable the portal window place holder.
                        Items["PortalWindowPlaceHolder"].ThisEnabled = true;
                        this.GameStateManager.StoryManager.PlayDialog
                            (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0079"] as DialogProperties);
                    }
                    else
                    {
                        this.GameStateManager.StoryManager.PlayDialog
                            (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0076"] as DialogProperties);
                    }
                }
                else if (numberPanel.ExitedBecauseOfAnEntry)
                {
                    this.GameStateManager.StoryManager.PlayDialog
                        (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0078"] as DialogProperties);
                }

                numberPanel = null;
            }
        }

        private void ActivateDestinationKeyPad()
        {
            // All three conditions must hold together. The method is called both from the junction
            // box's Portal route and when the PortalConnector item is used, so the swap happens at
            // whichever call finds them all met.
            if (this.Items["PortalDestinationKeyPadDeactivated"] != null &&
                this.Items["PortalConnectorConnected"] != null && cableParticle.IsPowerActivated)
            {
                ReplaceItem("PortalDestinationKeyPadDeactivated", "PortalDestinationKeyPad");
            }
        }

        private void DeactivateDestinationKeyPad()
        {
            // Does nothing if the active keypad is not in the scene, for example when it was never
            // activated or was already replaced.
            if (this.Items["PortalDestinationKeyPad"] != null)
            {
                ReplaceItem("PortalDestinationKeyPad", "PortalDestinationKeyPadDeactivated");
            }
        }

        /// <summary>
        /// Handles the 'AnInteractionOccured' event of the scene's navigation manager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            // Each handler checks this first and unsubscribes itself once the scene is no longer
            // current, instead of acting for an old scene.
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            switch (e.Interaction)
            {
                case Interactions.UseObjectInHandOnAnother:
                    // Using the map disk on any target makes the map item usable again. Using the
                    // connector tries to activate the keypad. The target object is not checked
                    // here.
                    if (e.ObjectInHand is FreedomQuest.Common.Items.Item && (e.ObjectInHand as FreedomQuest.Common.Items.Item).ItemProperties.Id == "PortalMapDisk")
                    {
                        Items["PortalMap"].ThisEnabled = true;
                    }
                    if (e.ObjectInHand is FreedomQuest.Common.Items.Item && (e.ObjectInHand as FreedomQuest.Common.Items.Item).ItemProperties.Id == "PortalConnector")
                    {
                        ActivateDestinationKeyPad();
                    }
                    break;
                case Interactions.UseObjectInWorld:

                    FreedomQuest.Common.Items.Item item = e.InteractableObject as FreedomQuest.Common.Items.Item;
                    if (item != null)
                    {
                        //Show the NumberPanelForm if interacting with the PortalDestinationKeyPad.
                        if (item.ItemProperties.Id == "PortalDestinationKeyPad")
                        {
                            // The keypad opens its panel only after the map has been enabled.
                            // Before that, Dialog0072 plays.
                            if (this.Items["PortalMap"].Enabled)
                            {
                                // ExitOnInvalidEntry lets a wrong entry close the panel, the case
                                // DoNumberPanel answers with Dialog0078.
                                numberPanel = new NumberPanelForm(this.GameServices, GetRightCombination());
                                numberPanel.ExitOnInvalidEntry = true;
                                this.MiniGameForm = numberPanel;

                            }
                            else
                            {
                                this.GameStateManager.StoryManager.PlayDialog
                                                (this.GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0072"] as DialogProperties);
                            }
                        }
                        else if (item.ItemProperties.Id == "PortalMap")
                        {
                            portalMapForm = new PortalMapForm(this.GameServices);
                            this.MiniGameForm = portalMapForm;
                        }
                        else if (item.ItemProperties.Id == "PortalJunctionBoxActivated")
                        {
                            // Each opened form is stored in a field so OnUpdate can poll its
                            // IsClosed and react once.
                            junctionBox = new PortalJunctionBoxForm(this.GameServices);
                            this.MiniGameForm = junctionBox;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the 'CutSceneStarted' event of the scene's story manager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnCutSceneStarted(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.CutSceneStarted -= OnCutSceneStarted;
                return;
            }

            // The id is compared with case, unlike the ToUpper matches in the dialog handlers.
            if (e.CutSceneId == "CutScene0014")
            {
                cutScene0014 = true;
            }
        }

        /// <summary>
        /// Handles the 'CutSceneEnded' event of the scene's story manager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnCutSceneEnded(object sender, CutSceneEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.CutSceneEnded -= OnCutSceneEnded;
                return;
            }

            if (e.CutSceneId == "CutScene0014")
            {
                // CheckForExiting reads this flag on a later call and leaves through the portal.
                // The fade-out starts right away.
                isExitingThroughPortal = true;
                this.GameStateManager.CameraDirector.GameCamera.FadeOut(0f);
            }
        }

        private void OnDialogStarted(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.DialogStarted -= OnDialogStarted;
                return;
            }

            switch (e.DialogId.ToUpper())
            {
                // The portal camera stays active from the start of Dialog0079 until the end of
                // Dialog0084.
                case "DIALOG0079" :
                    portalCamera = new Scene0007PortalCamera(this.GameStateManager);
                    this.GameStateManager.CameraDirector.CustomCamera = portalCamera;
                    break;
            }
        }

        private void OnDialogEnded(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                this.GameStateManager.StoryManager.DialogEnded -= OnDialogEnded;
                return;
            }

            switch (e.DialogId.ToUpper())
            {
                case "DIALOG0069" :
                    // When Dialog0069 ends, the intro camera moves to its keypad view. When
                    // Dialog0070 ends, it is dropped and the default camera returns.
                    introCamera.GoToKeypadView();
                    break;
                case "DIALOG0070" :
                    this.GameStateManager.CameraDirector.CustomCamera = null;
                    introCamera = null;
                    break;
                case "DIALOG0084" :
                    this.GameStateManager.CameraDirector.CustomCamera = null;
                    portalCamera = null;
                    break;
            }
        }

        /// <summary>
        /// Builds a fresh list for each panel. The order of the arrays matters, because
        /// DoNumberPanel treats a correct entry with index 1 differently from the others.
        /// </summary>
        private List<NumberPanelButtons[]> GetRightCombination()
        {
            List<NumberPanelButtons[]> combinations = new List<NumberPanelButtons[]>();

            combinations.Add(new NumberPanelButtons[]
                {
                    NumberPanelButtons.Button6,
                    NumberPanelButtons.Button5,
                    NumberPanelButtons.Button3,
                    NumberPanelButtons.Button4
                });

            combinations.Add(new NumberPanelButtons[]
                {
                    NumberPanelButtons.Button6,
                    NumberPanelButtons.Button4,
                    NumberPanelButtons.Button4,
                    default(NumberPanelButtons)
                });

            combinations.Add(new NumberPanelButtons[]
                {
                    NumberPanelButtons.Button6,
                    NumberPanelButtons.Button2,
                    NumberPanelButtons.Button3,
                    NumberPanelButtons.Button4
                });

            combinations.Add(new NumberPanelButtons[]
                {
                    NumberPanelButtons.Button5,
                    NumberPanelButtons.Button4,
                    NumberPanelButtons.Button3,
                    NumberPanelButtons.Button2
                });

            combinations.Add(new NumberPanelButtons[]
                {
                    NumberPanelButtons.Button5,
                    NumberPanelButtons.Button3,
                    NumberPanelButtons.Button3,
                    NumberPanelButtons.Button6
                });


            return combinations;
        }

        #endregion Methods
    }
}
