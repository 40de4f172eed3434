/*
 * Tracks chapter 1 award conditions on top of the base unlockables manager and unlocks awards from
 * them. The base class drives it through overridden hooks. OnGameLoad picks the chapter from the
 * loaded save and resets the chapter 1 counters. SaveCustomData and LoadCustomData persist three
 * tracked values as invariant-culture attribute strings, and OnGameEnd arms the end-of-chapter
 * check. Each frame, OnUpdate runs the chapter 1 logic, while a DialogStarted handler on the story
 * manager records whether one dialog was seen. UpdateChapter1 adds up play time, watches the
 * current scene and player, and grants the end-game, secret-room and completionist awards.
 */
using System;
using Microsoft.Xna.Framework;
using SyroZo.Utilities.Core;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.SaveLoad;
using FreedomQuest.Common.Unlockables;

namespace FreedomQuest.Episode101
{
    /// <summary>
    /// Provides a custom unlockables manager for chapter 1.
    /// </summary>
    internal class CustomUnlockablesManager : UnlockablesManager
    {
        /// <summary>
        /// SaveCustomData writes and LoadCustomData reads the three tracked values under these
        /// attribute keys. Renaming one makes existing saves load without that value.
        /// </summary>
        private const string gameplayTimeNodeName = "GameplayTime";
        private const string hasVeeNaggedNodeName = "HasVeeNagged";
        private const string hasPlayerDiedNodeName = "HasPlayerDied";
        /// <summary>
        /// OnDialogStarted compares against this Id case-insensitively, and a match sets
        /// hasVeeNagged.
        /// </summary>
        private const string veeNaggingDialogId = "Dialog0086";
        /// <summary>
        /// A case-insensitive Id match with this scene while in the Playing state unlocks the
        /// secret room award.
        /// </summary>
        private const string chapter1SecretSceneId = "Scene0009";

        private GameStateManager gameStateManager;
        /// <summary>
        /// Set by OnGameEnd and cleared only when a chapter 1 save is loaded.
        /// </summary>
        private bool gameEnded;
        /// <summary>
        /// One-shot trigger: OnGameEnd sets it and UpdateChapter1 clears it after granting the
        /// end-of-chapter awards, so they are granted once per game end.
        /// </summary>
        private bool checkForEndGameAwards;
        /// <summary>
        /// Sums elapsedTime while the game state is not None, and is compared against 1800 for the
        /// fast-completion award.
        /// </summary>
        private float gameplayTime;
        private bool hasVeeNagged;
        private bool hasPlayerDied;
        /// <summary>
        /// Starts as Chapter1, the enum's default value. It stays unchanged when a loaded save
        /// matches none of the three chapter saves.
        /// </summary>
        private Chapters currentChapter;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomUnlockablesManager"/> class.
        /// </summary>
        /// <param name="gameServices">Game services.</param>
        /// <param name="gameStateManager">Game state manager.</param>
        public CustomUnlockablesManager(GameServices gameServices, GameStateManager gameStateManager) : base(gameServices)
        {
            this.gameStateManager = gameStateManager;
            // The subscription is never removed in this class, so the dialog is recorded whatever
            // chapter is current.
            this.gameStateManager.StoryManager.DialogStarted += new EventHandler<Common.Story.DialogEventArgs>(this.OnDialogStarted);
        }

        /// <inheritdoc/>
        protected override void OnGameLoad(SaveFile saveFile)
        {
            // Check which chapter the game has loaded, so we know which chapter to process.
            if (saveFile == this.GameServices.SaveAndLoadServices.ChapterSaves[0].SaveFile)
            {
                // A chapter 1 load restarts the timer and the three flags from zero.
                // checkForEndGameAwards is not touched here.
                this.gameplayTime = 0;
                this.hasVeeNagged = false;
                this.hasPlayerDied = false;
                this.gameEnded = false;
                this.currentChapter = Chapters.Chapter1;
            }
            else if (saveFile == this.GameServices.SaveAndLoadServices.ChapterSaves[1].SaveFile)
            {
                this.currentChapter = Chapters.Chapter2;
            }
            else if (saveFile == this.GameServices.SaveAndLoadServices.ChapterSaves[2].SaveFile)
            {
                this.currentChapter = Chapters.Chapter3;
            }
        }

        /// <inheritdoc/>
        protected override void OnGameEnd()
        {
            // Two flags are needed: gameEnded records the ending, while checkForEndGameAwards lets
            // UpdateChapter1 grant the ending awards in a single frame.
            this.gameEnded = true;
            this.checkForEndGameAwards = true;
        }

        /// <inheritdoc/>
        protected override void SaveCustomData(SaveDataNode saveData)
        {
            // Invariant culture keeps the decimal separator a period, matching the invariant
            // float.Parse in LoadCustomData. Booleans are written as "True" or "False", which
            // bool.Parse reads back.
            saveData.Attributes[CustomUnlockablesManager.gameplayTimeNodeName] = this.gameplayTime.ToString(System.Globalization.CultureInfo.InvariantCulture);
            saveData.Attributes[CustomUnlockablesManager.hasVeeNaggedNodeName] = this.hasVeeNagged.ToString(System.Globalization.CultureInfo.InvariantCulture);
            saveData.Attributes[CustomUnlockablesManager.hasPlayerDiedNodeName] = this.hasPlayerDied.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <inheritdoc/>
        protected override void LoadCustomData(SaveDataNode saveData)
        {
            // Set up awards that should not be visible initially.
            this.GetAwardById("MithraE1C1_SecretRoom").IsSecret = true;

            // With null data or a missing key, the field keeps its current value. A present but
            // malformed value makes Parse throw.
            if (saveData != null)
            {
                if (saveData.Attributes.ContainsKey(CustomUnlockablesManager.gameplayTimeNodeName) == true)
                {
                    this.gameplayTime = float.Parse(saveData.Attributes[CustomUnlockablesManager.gameplayTimeNodeName], System.Globalization.CultureInfo.InvariantCulture);
                }

                if (saveData.Attributes.ContainsKey(CustomUnlockablesManager.hasVeeNaggedNodeName) == true)
                {
                    this.hasVeeNagged = bool.Parse(saveData.Attributes[CustomUnlockablesManager.hasVeeNaggedNodeName]);
                }

                if (saveData.Attributes.ContainsKey(CustomUnlockablesManager.hasPlayerDiedNodeName) == true)
                {
                    this.hasPlayerDied = bool.Parse(saveData.Attributes[CustomUnlockablesManager.hasPlayerDiedNodeName]);
                }
            }
        }

        /// <inheritdoc/>
        protected override void OnUpdate(float elapsedTime)
        {
            // Only chapter 1 has award logic. Frames in chapters 2 and 3 do nothing here.
            switch (this.currentChapter)
            {
                case Chapters.Chapter1:
                    this.UpdateChapter1(elapsedTime);
                    break;
                case Chapters.Chapter2:
                    break;
                case Chapters.Chapter3:
                    break;
            }
        }

        /// <summary>
        /// Occurs when a dialog has started.
        /// </summary>
        /// <param name="sender">Event source.</param>
        /// <param name="e">Event arguments.</param>
        private void OnDialogStarted(object sender, Common.Story.DialogEventArgs e)
        {
            // Check for Vee nagging.
            if (string.Compare(e.DialogId, CustomUnlockablesManager.veeNaggingDialogId, true) == 0)
            {
                // Once set, it stays true until a chapter 1 save load resets it, so a single
                // showing of the dialog rules out the VeeLover award.
                this.hasVeeNagged = true;
            }
        }

        /// <summary>
        /// Updates the award logic of chapter 1.
        /// </summary>
        /// <param name="elapsedTime">Amount of time elapsed since last call.</param>
        private void UpdateChapter1(float elapsedTime)
        {
            // After the first pass clears checkForEndGameAwards, later frames fall through to the
            // else branch again even though gameEnded stays true.
            if (this.gameEnded == true && this.checkForEndGameAwards == true)
            {
                // Grant the awards that depend on how the chapter was completed.
                this.checkForEndGameAwards = false;
                // The first completion unlocks ChapterComplete. Finishing again with it already
                // unlocked unlocks DoubleTrouble instead, so one ending never grants both.
                if (this.GetAwardById("MithraE1C1_ChapterComplete").IsUnlocked == false)
                {
                    this.UnlockAward("MithraE1C1_ChapterComplete");
                }
                else
                {
                    this.UnlockAward("MithraE1C1_DoubleTrouble");
                }

                // The threshold is 1800 in the units of elapsedTime, summed in the else branch;
                // for example 1799.5 qualifies and 1800 does not.
                if (this.gameplayTime < 1800)
                {
                    this.UnlockAward("MithraE1C1_FastRunner");
                }

                if (this.hasPlayerDied == false)
                {
                    this.UnlockAward("MithraE1C1_Survivor");
                }

                if (this.hasVeeNagged == false)
                {
                    this.UnlockAward("MithraE1C1_VeeLover");
                }
            }
            else
            {
                // Time counts in every state except None, not only while playing.
                if (this.gameStateManager.CurrentGameState != GameStates.None)
                {
                    this.gameplayTime += elapsedTime;
                }

                if (this.gameStateManager.CurrentScene != null)
                {
                    // Both the Playing state and a matching scene Id are required; being in the
                    // scene in another state does not count.
                    if (this.gameStateManager.CurrentGameState == GameStates.Playing && string.Compare(this.gameStateManager.CurrentScene.Id, CustomUnlockablesManager.chapter1SecretSceneId, true) == 0)
                    {
                        this.UnlockAward("MithraE1C1_SecretRoom");
                    }

                    Character player = this.gameStateManager.CurrentScene.Characters.PlayerCharacter;
                    // The null check covers scenes without a player character. One death sets the
                    // flag until the next chapter 1 load.
                    if (player != null && player.GameplayProperties.IsDead == true)
                    {
                        this.hasPlayerDied = true;
                    }
                }
            }

            // Check whether all chapter 1 artworks have been unlocked.
            if (this.ArtworkUnlockedInThisFrame == true)
            {
                // This scan runs only in frames where some artwork was unlocked.
                bool allArtworksUnlocked = true;
                foreach (Artwork artwork in this.Artworks)
                {
                    // Artworks from other chapters are skipped, and the first locked chapter 1
                    // artwork ends the scan. If no artwork counts as chapter 1, the flag stays
                    // true and the award unlocks.
                    if (this.IsChapter1Artwork(artwork) == true && artwork.IsUnlocked == false)
                    {
                        allArtworksUnlocked = false;
                        break;
                    }
                }

                if (allArtworksUnlocked == true)
                {
                    this.UnlockAward("MithraE1C1_ArtworkJunky");
                }
            }

            // Check whether all other chapter 1 awards have been unlocked.
            if (this.AwardUnlockedInThisFrame == true)
            {
                bool allAwardsUnlocked = true;
                foreach (Award award in this.Awards)
                {
                    // AwardJunky is left out because it is locked until this very check unlocks
                    // it. The Id comparison is ordinal and case-sensitive.
                    if (this.IsChapter1Award(award) == true && award.ID != "MithraE1C1_AwardJunky" && award.IsUnlocked == false)
                    {
                        allAwardsUnlocked = false;
                        break;
                    }
                }

                if (allAwardsUnlocked == true)
                {
                    this.UnlockAward("MithraE1C1_AwardJunky");
                }
            }
        }

        /// <summary>
        /// Determines whether the specified artwork belongs to chapter 1.
        /// </summary>
        /// <param name="artwork">Artwork to check.</param>
        /// <returns>True if the artwork belongs to chapter 1.</returns>
        private bool IsChapter1Artwork(Artwork artwork)
        {
            // Reads four characters starting at index 7, so every artwork ID must be at least 11
            // characters long or Substring throws.
            string number = artwork.ID.Substring(7, 4);
            // Leading zeros are stripped before parsing. For example "0009" becomes "9", giving 9
            // and true, while "0012" gives 12 and false.
            while (number.StartsWith("0") == true)
            {
                number = number.Substring(1, number.Length - 1);
            }

            int artworkNumber = int.Parse(number, System.Globalization.CultureInfo.InvariantCulture);
            if (artworkNumber <= 9)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether the specified award belongs to chapter 1.
        /// </summary>
        /// <param name="achivement">Award to check.</param>
        /// <returns>True if the award belongs to chapter 1.</returns>
        private bool IsChapter1Award(Award achivement)
        {
            // Chapter membership is a case-sensitive prefix match on the ID.
            if (achivement.ID.StartsWith("MithraE1C1") == true)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Indicates the current chapter.
        /// </summary>
        private enum Chapters
        {
            /// <summary>Chapter 1.</summary>
            Chapter1,
            /// <summary>Chapter 2.</summary>
            Chapter2,
            /// <summary>Chapter 3.</summary>
            Chapter3,
        }
    }
}
