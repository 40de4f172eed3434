/*
 * Scene logic for a room with laser emitters, a portal key card reader with a number panel, and a
 * secret-room keypad. PrepareForEntering wires story and navigation events and sets the beams from
 * whether the player has the key card. The event handlers open number panels as mini-games, and
 * OnUpdate polls each panel once it closes to apply the result. A correct portal code turns the
 * beams off, consumes the held item and opens the portal door. A correct secret-room code sets a
 * flag that CheckForExiting turns into an exit through entry 8.
 */
using System;
using System.Linq;
using FreedomQuest.Common.Scenes;
using FreedomQuest.Common.Control;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Story;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Audio;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Characters.AnimationManagement;
using FreedomQuest.Common.UI;
using FreedomQuest.Common.Navigation;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.AI;
using FreedomQuest.Common.Unlockables;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Episode101.Items;
using FreedomQuest.Episode101.Characters;
using FreedomQuest.Episode101.MiniGames;

namespace FreedomQuest.Episode101.Scenes
{
    class Scene0006 : BaseScene
    {
        /// <summary>
        /// Save variable that lets the laser warning dialog play only once.
        /// </summary>
        private const string laserBeamsDialogPlayedVariableName = "LaserBeamsDialogPlayed";
        /// <summary>
        /// Non-null only while a panel is open and its result is unread; OnUpdate sets it to null
        /// after reading the result.
        /// </summary>
        private NumberPanelForm portalNumberPanel;
        private NumberPanelForm secretRoomNumberPanel;
        private bool laserBeamsAreOn;
        private bool isExitingToSecretRoom;

        public Scene0006(string sceneId) 
            : base(sceneId) 
        {
        }

        public override void PrepareForEntering(SceneExitingData sceneExitingData)
        {
            base.PrepareForEntering(sceneExitingData);

            //If the player receives an interaction
            GameStateManager.NavigationManager.AnInteractionOccured += OnAnInteractionOccured;

            //If a dialog is ended
            GameStateManager.StoryManager.DialogEnded += OnDialogEnded;

            //vee
            if (Vee != null)
            {
                Vee.CanBeThrown = false;

                Vee.LightCastsShadow = false;
            }

            // The beams start on only when the player carries the key card and the reader item is
            // still present.
            if (PlayerHasPortalKeyCard && Items["PortalKeyCardReader"] != null)
            {
                laserBeamsAreOn = true;
            }
            else
            {
                laserBeamsAreOn = false;
            }

            //laser emitters
            int i = 0;

            // i counts only laser emitters, in the order Items yields them; the second, third and
            // fifth emitters get a 0.5 time offset.
            foreach (Item item in Items)
            {
                if (item.ItemProperties.Id.Contains("LaserEmitter"))
                {
                    LaserEmitter laserEmitter = item as LaserEmitter;
                    laserEmitter.Tag = Characters.PlayerCharacter as Tag;

                    if (i == 1 || i == 2 || i == 4)
                    {
                        laserEmitter.TimeOffset = 0.5f;
                    }

                    laserEmitter.IsOn = laserBeamsAreOn;
                    i++;
                }
            }

            //If a dialog is started
            GameStateManager.StoryManager.DialogStarted += OnDialogStarted;

            // Entry 8 is disabled for normal use; CheckForExiting selects it directly once the
            // secret-room code has been entered.
            Entries["8"].ThisEnabled = false;
        }

        public override bool CheckForExiting(SceneExitingData sceneExitingData)
        {
            // This class never resets the flag, so after a correct code every later check sends
            // the player through entry 8.
            if (isExitingToSecretRoom)
            {
                // Other characters are dropped, so only the player leaves for the secret room.
                sceneExitingData.CharactersExitingTheScene.Clear();
                sceneExitingData.CharactersExitingTheScene.Add(Characters.PlayerCharacter);
                sceneExitingData.UsedSceneEntryProperties = Entries["8"].SceneEntryProperties;
                return true;
            }

            return base.CheckForExiting(sceneExitingData);
        }

        protected override void OnUpdate(float elapsedTime)
        {
            base.OnUpdate(elapsedTime);

            // The result is read once, on the first update after the panel reports closed.
            if (portalNumberPanel != null && portalNumberPanel.IsClosed)
            {
                if (portalNumberPanel.EnteredCombinationIsCorrect)
                {
                    ReplaceItem("PortalKeyCardReader", "PortalKeyCardReaderDeactivated");
                    laserBeamsAreOn = false;

                    foreach (Item item in Items)
                    {
                        if (item.ItemProperties.Id.Contains("LaserEmitter"))
                        {
                            LaserEmitter laserEmitter = item as LaserEmitter;
                            laserEmitter.IsOn = laserBeamsAreOn;
                        }
                    }

                    // The held object is taken to be the key card, because the portal panel opens
                    // only after the card is used on the reader; it is disabled and removed from
                    // the hand.
                    GameObject objectInPlayersHand = Characters.PlayerCharacter.ObjectInHandManager.Object;
                    objectInPlayersHand.ThisEnabled = false;
                    Characters.PlayerCharacter.GameplayProperties.ObjectInHand = null;

                    (SceneGameObjects["Scene0006_PortalDoor"] as PortalDoor).DoorState = DoorState.Opening;

                    // Dialog0138 is disabled after the right code and enabled after a wrong one.
                    DisableDialogOption("Dialog0138");
                }
                else
                {
                    EnableDialogOption("Dialog0138");
                }

                portalNumberPanel = null;
            }

            if (secretRoomNumberPanel != null && secretRoomNumberPanel.IsClosed)
            {
                if (secretRoomNumberPanel.EnteredCombinationIsCorrect)
                {
                    // The exit itself happens in CheckForExiting.
                    isExitingToSecretRoom = true;
                }

                secretRoomNumberPanel = null;
            }

            // LastSessionTime > 1 delays the warning past the start of the session; the save
            // variable then blocks replays.
            if (Vee != null && laserBeamsAreOn && Variables.LastSessionTime > 1 && !Variables.IsVariableSet(laserBeamsDialogPlayedVariableName))
            {
                Variables.SetVariable(laserBeamsDialogPlayedVariableName);
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0129"] as Tools.GameTypes.Story.StoryActions.DialogProperties);
            }
        }

        private void OnAnInteractionOccured(object sender, InteractionEventArgs e)
        {
            // Handlers stay subscribed after the scene is left and remove themselves on the first
            // event that arrives while another scene is current.
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.NavigationManager.AnInteractionOccured -= OnAnInteractionOccured;
                return;
            }

            Item item = e.InteractableObject as Item;

            //A key card got used on the portal
            if (e.Interaction == Interactions.UseObjectInHandOnAnother && item != null && item.ItemProperties.Id == "PortalKeyCardReader" && 
                e.ObjectInHand is Item && (e.ObjectInHand as Item).ItemProperties.Id == "PortalKeyCard")
            {
                // Assigning MiniGameForm shows the panel; OnUpdate picks up its result when it
                // closes.
                portalNumberPanel = new NumberPanelForm(GameServices, GetRightCombinationForPortal(), false);
                MiniGameForm = portalNumberPanel;
            }

            //The secret room keypad was manipulated
            if (e.Interaction == Interactions.UseObjectInWorld && item != null && item.ItemProperties.Id == "SecretRoomKeyPad")
            {
                // The keypad opens only after this award is unlocked; otherwise Dialog0141 plays
                // instead.
                if ((GameServices.UnlockablesManager.GetAwardById("MithraE1C1_ChapterComplete") as Award).IsUnlocked)
                {
                    secretRoomNumberPanel = new NumberPanelForm(GameServices, GetRightCombinationForSecretRoom(), false);
                    MiniGameForm = secretRoomNumberPanel;
                }
                else
                {
                    GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0141"] as Tools.GameTypes.Story.StoryActions.DialogProperties);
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

            // Dialog0062 follows Dialog0061 only if the player still lacks the key card.
            if (e.DialogId == "Dialog0061" && !PlayerHasPortalKeyCard)
            {
                GameStateManager.StoryManager.PlayDialog(GameStateManager.GameWorldState.StoryState.StoryActions["Dialog0062"] as Tools.GameTypes.Story.StoryActions.DialogProperties);
            }

            if (e.DialogId == "Dialog0130")
            {
                // Shows the crouch hint with a duration argument of 10.
                GameStateManager.HintForm.ShowGenericHint(
                    GameServices.UIServices.ContentProvider.GetGuideText("CrouchHintTitle"),
                    GameServices.UIServices.ContentProvider.GetGuideText("CrouchHint"), 10);
            }
        }

        private NumberPanelButtons[] GetRightCombinationForPortal()
        {
            // The four-button code sets slots 0, 2 and 3; slot 1 keeps the enum's default value.
            NumberPanelButtons[] buttons = new NumberPanelButtons[4];

            buttons[0] = NumberPanelButtons.Button3;
            buttons[2] = NumberPanelButtons.Button2;
            buttons[3] = NumberPanelButtons.Button5;

            return buttons;
        }

        private NumberPanelButtons[] GetRightCombinationForSecretRoom()
        {
            // The secret-room code is read from the saved additional data of Scene0003, so it
            // matches whatever that scene stored under NumberPanelCode.
            SceneState secretRoomState = GameStateManager.GameWorldState.ScenesState["Scene0003"];
            SaveDataNode combinationNode = secretRoomState.AdditionalData["NumberPanelCode"];
            NumberPanelCode code = new NumberPanelCode(combinationNode);
            return code.Digits;
        }

        private bool PlayerHasPortalKeyCard
        {
            get
            {
                // Checks the hand first, then the inventory.
                if (Characters.PlayerCharacter.ObjectInHandManager.Object is Item && (Characters.PlayerCharacter.ObjectInHandManager.Object as Item).ItemProperties.Id == "PortalKeyCard")
                {
                    return true;
                }

                return Characters.PlayerCharacter.ObjectsInInventoryManager.HasObject("PortalKeyCard");
            }
        }

        private void OnDialogStarted(object sender, DialogEventArgs e)
        {
            if (this.GameStateManager.CurrentScene != this)
            {
                GameStateManager.StoryManager.DialogStarted -= OnDialogStarted;
                return;
            }

            // Dialog0135 becomes an option when Dialog0061 starts and the player has no key card.
            if (e.DialogId == "Dialog0061" && !PlayerHasPortalKeyCard)
            {
                EnableDialogOption("Dialog0135");
            }
        }
    }
}
