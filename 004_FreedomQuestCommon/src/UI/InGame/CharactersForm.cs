using System.Collections.Generic;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Story;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.UI.InGame
{
    /// <summary>
    /// UI Control to display character stats
    /// </summary>
    public class CharactersForm : Form
    {
        #region Constants
        /// <summary>
        /// Offset distance between two character stats control on the up most point of each
        /// </summary>
        private const float verticalOffsetBetweenTwoControls = 150;

        /// <summary>
        /// Scale of player characters
        /// </summary>
        private const float playerCharactersScale = 1.0f;

        /// <summary>
        /// Scale of non player characters
        /// </summary>
        private const float otherCharactersScale = 0.75f;

        /// <summary>
        /// Duration of alpha blending fading in and out of the character stats control
        /// </summary>
        private const float blendDuration = 0.5f;
        #endregion

        #region Variables

        private GameStateManager gameStateManager;
        private GameServices gameServices;

        // Character Stats
        private List<CharacterStatsControl> currentCharacters = new List<CharacterStatsControl>();

        // Hand Stats
        HandStatsControl handStats;

        private Vector2 startingPostion = new Vector2(90, 70);
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new <see cref="CharactersForm"/> object
        /// </summary>
        /// <param name="gameStateManager">The <see cref="GameStateManager"/> object used by this <see cref="CharactersForm"/></param>
        /// <param name="gameServices">The distributed <see cref="GameServices"/> in the game</param>
        public CharactersForm(GameStateManager gameStateManager, GameServices gameServices)
            : base()
        {
            this.gameStateManager = gameStateManager;
            this.gameServices = gameServices;

            OriginalResolution = new Size(1280, 720);

            //// Hand Stats
            handStats = new HandStatsControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider);
            handStats.Location = new Vector2(1040, 70);
            handStats.Anchor = AnchorStyles.None;
            handStats.ZOrder.RelativeValue = 0;
            handStats.Opacity = 0.0f;
            Controls.Add(handStats);
        }
        #endregion

        /// <summary>
        /// Called when the control is supposed to update
        /// </summary>
        /// <param name="elapsedTime">Elapsed time</param>
        protected override void OnUpdate(float elapsedTime)
        {
            // Hide the Character stats during a cut scene
            if ((gameStateManager.CurrentGameState != GameStates.Playing) || (gameStateManager.StoryManager.CurrentState == StoryStates.CutScene))
            {
                // The hand panel fades by elapsedTime, about one second for a full fade. The
                // character panels fade over blendDuration (0.5 s).
                handStats.Opacity -= elapsedTime;
                // FadeOut also removes the character panels once they are transparent. Resuming
                // play then rebuilds them from the current party.
                FadeOut(elapsedTime);
                return;
            }

            // Disable the stats when there is no player character in the world
            if (gameStateManager.CurrentScene.Characters.PlayerCharacter != null)
            {
                handStats.Opacity += elapsedTime;
            }
            else
            {
                handStats.Opacity -= elapsedTime;
            }

            // Create or Update
            if (!CharactersAreTheSame)
            {
                // When the party changes, the old panels fade out and are cleared first. New ones
                // are created only once the list is empty, so a change takes at least
                // blendDuration plus one frame.
                if (ThereIsNoCharacter)
                {
                    CreateCharacterControls();
                }
                else
                {
                    FadeOut(elapsedTime);
                }
            }
            // Update
            else
            {
                // The party is unchanged, so the panels keep fading in and their hint texts are
                // refreshed.
                UpdateCharacterControls(elapsedTime);
            }

            //// Update Non-Charcter Stats

            // Hand
            handStats.ObjectInHand = gameStateManager.CurrentScene.Characters.PlayerCharacter == null
                ? null
                : gameStateManager.CurrentScene.Characters.PlayerCharacter.GameplayProperties.ObjectInHand;

            // Missing interactions clear the hand texts instead of keeping stale ones.
            if (gameStateManager.NavigationManager.PrimaryItemInteraction == null)
            {
                handStats.TextMessage1 = null;
            }
            else
            {
                handStats.TextMessage1 =
                    gameStateManager.NavigationManager.PrimaryItemInteraction.Text;
            }

            if (gameStateManager.NavigationManager.SecondaryItemInteraction == null)
            {
                handStats.TextMessage2 = null;
            }
            else
            {
                handStats.TextMessage2 =
                    gameStateManager.NavigationManager.SecondaryItemInteraction.Text;
            }
        }

        /// <summary>
        /// Checks if the character control stats in the form is the same as the playable characters
        /// </summary>
        private bool CharactersAreTheSame
        {
            get
            {
                // Panels are matched to characters by index. The same characters in a different
                // order therefore count as a change and force a rebuild with new positions.
                if (currentCharacters.Count != gameStateManager.CurrentScene.Characters.PlayableCharacters.Count)
                {
                    return false;
                }

                for (int a = 0; a < currentCharacters.Count; a++)
                {
                    if (currentCharacters[a].Character != gameStateManager.CurrentScene.Characters.PlayableCharacters[a])
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Checks if there is no character
        /// </summary>
        private bool ThereIsNoCharacter
        {
            get
            {
                return currentCharacters.Count == 0;
            }
        }

        /// <summary>
        /// Create <see cref="CharacterStatsControl"/> for each character in the <see cref="CharacterCollection"/> in
        /// <see cref="GameSceneManager"/>
        /// </summary>
        private void CreateCharacterControls()
        {
            // Vector2 is a struct, so advancing this copy leaves startingPostion unchanged for the
            // next rebuild.
            Vector2 currentPostion = startingPostion;
            CharacterStatsControl characterControl;
            foreach (Character character in gameStateManager.CurrentScene.Characters.PlayableCharacters)
            {
                characterControl = new CharacterStatsControl(gameServices.GraphicsServices.SceneManager, gameServices.UIServices.ContentProvider, character);
                characterControl.Location = currentPostion;
                characterControl.Anchor = AnchorStyles.None;
                // Each panel starts transparent and is faded in by UpdateCharacterControls on
                // later frames.
                characterControl.Opacity = 0.0f;

                // Scale
                if (character == gameStateManager.CurrentScene.Characters.PlayerCharacter)
                {
                    // Scale is chosen only when the panels are created. UpdateCharacterControls
                    // does not change it.
                    characterControl.Scale = new Vector2(playerCharactersScale);
                }
                else
                {
                    characterControl.Scale = new Vector2(otherCharactersScale);
                }

                currentCharacters.Add(characterControl);
                Controls.Add(characterControl);

                // Panels stack 150 apart. Their tops are at y = 70, 220, 370, and so on.
                currentPostion.Y += verticalOffsetBetweenTwoControls;
            }
        }

        /// <summary>
        /// Update character stats controls
        /// </summary>
        /// <param name="elapsedTime">Elapsed time</param>
        private void UpdateCharacterControls(float elapsedTime)
        {
            foreach (CharacterStatsControl characterControl in currentCharacters)
            {
                // Each frame adds elapsedTime / 0.5. At 60 fps that is about 0.033, so a full
                // fade-in takes roughly half a second.
                characterControl.Opacity += elapsedTime / blendDuration;
            }

            foreach (CharacterStatsControl characterControl in currentCharacters)
            {
                if (characterControl.Character == gameStateManager.CurrentScene.Characters.PlayerCharacter)
                {
                    // The inventory hint is shown only when the player character can carry
                    // anything.
                    if (characterControl.Character.CharacterProperties.GameplayProperties.MaxInventorySize != 0)
                    {
                        characterControl.TextMessage =
                            gameServices.UIServices.ContentProvider.GetGuideText("Inventory");
                    }
                    else
                    {
                        characterControl.TextMessage = null;
                    }
                }
                else if (characterControl.Character == gameStateManager.CurrentScene.Characters.NextSwitchableCharacter)
                {
                    characterControl.TextMessage =
                        gameServices.UIServices.ContentProvider.GetGuideText("SwitchBuddy");
                }
                else
                {
                    characterControl.TextMessage = null;
                }
            }
        }

        /// <summary>
        /// Checks if it is time to fade out the character stats controls
        /// </summary>
        /// <param name="elapsedTime">Elapsed time</param>
        private void FadeOut(float elapsedTime)
        {
            foreach (CharacterStatsControl characterControl in currentCharacters)
            {
                characterControl.Opacity -= elapsedTime / blendDuration;
            }

            if (currentCharacters.Count > 0)
            {
                // All panels fade by the same amount each frame, so the first one stands for the
                // whole set.
                if (currentCharacters[0].Opacity <= 0)
                {
                    currentCharacters.Clear();
                    // Controls.Clear also removes the hand panel, so it has to be added back.
                    Controls.Clear();
                    Controls.Add(handStats);
                }
            }
        }

    }
}
