/*
 * Runs the main menu: seven vertically stacked buttons moved through with up and down, each
 * opening a sub-form or confirmation dialog, or raising LoadGame or QuitGame. The Enabled flag
 * drives the lifecycle. While it is set, the form fades in, pauses the game audio categories,
 * refreshes the Continue button's visibility and accepts input once half-faded. When it is
 * cleared, the form fades out and audio is restored. Sub-forms are created lazily on first use,
 * stacked above this form by ZOrder, and torn down by ResetUI. A pending confirmation dialog is
 * polled each update, and its answer is acted on once it has one.
 */
using System;
using System.Collections.Generic;
using SyroZo.Utilities.Core;
using SyroZo.UI.Forms;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Logic;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.SaveLoad;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using FreedomQuest.Common.Configuration;
using FreedomQuest.Common.Control;

namespace FreedomQuest.Common.UI.MainMenu
{
	class MainMenuForm : Form
	{
		#region Events
		/// <summary>
		/// Raised with the latest save when continuing from no active scene, or with a chosen
		/// chapter's save. Each raise is followed by Enabled = false. If there are no subscribers,
		/// nothing happens.
		/// </summary>
		public event EventHandler<LoadGameEventArgs> LoadGame;
		void RaiseLoadGame(SaveFile saveFile)
		{
			if (LoadGame != null)
			{
				LoadGame(this, new LoadGameEventArgs(saveFile));
			}
		}

		public event EventHandler QuitGame;
		void RaiseQuitGame()
		{
			if (QuitGame != null)
			{
				QuitGame(this, EventArgs.Empty);
			}
		}
		#endregion

		#region Fields
		/// <summary>
		/// Seconds for a full fade. Opacity moves by elapsedTime / blendDuration, so 0 to 1 takes
		/// about one second.
		/// </summary>
		const float blendDuration = 1f;

		GameStateManager gameStateManager;
		GameServices gameServices;
		MainMenuMusicPlayer musicPlayer;

		GraphicalPictureBox background;


		/// <summary>
		/// Enabled as it was at the end of the previous update. It detects the first frame after
		/// enabling, so the selection can jump to Continue.
		/// </summary>
		bool previousEnableState;

		GameLogoControl gameLogo;
		GraphicalTextBox hintTextBox;
		/// <summary>
		/// The array order is the top-to-bottom layout and also the case numbers in
		/// CheckForUserInput. Index 0 is Continue and index 6 is Quit.
		/// </summary>
		MainMenuButton[] buttons = new MainMenuButton[7];
		MainMenuButton continueButton;
		MainMenuButton newGameButton;
		MainMenuButton optionsButton;
		MainMenuButton howToPlayButton;
		MainMenuButton creditsButton;
		MainMenuButton extrasButton;
		MainMenuButton quitButton;
		GraphicalTextBox selectedButtonGuideTextBox;
		/// <summary>
		/// Index into buttons. It is kept at 1 or above whenever Continue is hidden.
		/// </summary>
		int currentSelectedButtonIndex;
		ConfirmationDialogBox confirmationDialogBox;
		ChapterSelectionForm chapterSelectionForm;
		OptionsForm optionsForm;
		FreedomQuest.Common.UI.Extras.ExtrasForm extrasForm;
		HowToPlayForm howToPlayForm;
		CreditsForm creditsForm;

		/// <summary>
		/// Clearing this does not hide the form at once; OnUpdate fades it out over blendDuration.
		/// </summary>
		private bool enabled;
		#endregion

		#region Constructors
		public MainMenuForm(GameStateManager gameStateManager, GameServices gameServices)
		{
			this.gameStateManager = gameStateManager;
			this.gameServices = gameServices;

			musicPlayer = new MainMenuMusicPlayer(gameServices.AudioServices);

			Initialize();
		}
		#endregion

		#region Properties
		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		/// <summary>
		/// This form never creates the credits form itself, so ShowCredits does nothing until one
		/// is assigned here.
		/// </summary>
		public CreditsForm CreditsForm
		{
			get
			{
				return creditsForm;
			}
			set
			{
				creditsForm = value;
			}
		}
		#endregion

		/// <summary>
		/// Each lazily created form is disabled, hidden, removed from the screen and set to null,
		/// so the next use builds a fresh one. The credits form is the exception: it is only
		/// disabled and has its texts reset, staying registered and referenced.
		/// </summary>
		internal void ResetUI()
		{
			if (chapterSelectionForm != null)
			{
				chapterSelectionForm.Enabled = false;
				chapterSelectionForm.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(chapterSelectionForm);
				chapterSelectionForm = null;
			}

			if (optionsForm != null)
			{
				optionsForm.Enabled = false;
				optionsForm.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(optionsForm);
				optionsForm = null;
			}

			if (howToPlayForm != null)
			{
				howToPlayForm.Enabled = false;
				howToPlayForm.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(howToPlayForm);
				howToPlayForm = null;
			}

			if (creditsForm != null)
			{
				creditsForm.Enabled = false;
				creditsForm.ResetTexts();
			}

			if (extrasForm != null)
			{
				extrasForm.Enabled = false;
				extrasForm.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(extrasForm);
				extrasForm = null;
			}

			if (confirmationDialogBox != null)
			{
				confirmationDialogBox.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(confirmationDialogBox);
				confirmationDialogBox = null;
			}
		}

		#region Event Handling
		protected override void OnUpdate(float elapsedTime)
		{
			// While a dialog has no result, the whole update stops here: no fading, audio changes
			// or input. An answer of No simply clears the dialog. A dialog type other than the two
			// known ones throws.
			if (confirmationDialogBox != null)
			{
				if (confirmationDialogBox.DialogResult != null)
				{
					if (confirmationDialogBox is NewGameConfirmationDialogBox)
					{
						if (confirmationDialogBox.DialogResult == DialogResults.Yes)
						{
							if (chapterSelectionForm == null)
							{
								chapterSelectionForm = new ChapterSelectionForm(gameServices);
								gameServices.UIServices.Screen.Forms.Add(chapterSelectionForm);
								chapterSelectionForm.ZOrder.RelativeValue = this.ZOrder.RelativeValue + 1;
								chapterSelectionForm.AChapterSelected += OnAChapterSelected;
							}
							chapterSelectionForm.Enabled = true;
						}
					}
					else if (confirmationDialogBox is ExitGameConfirmationDialogBox)
					{
						if (confirmationDialogBox.DialogResult == DialogResults.Yes)
						{
							RaiseQuitGame();
						}
					}
					else
					{
						throw new ApplicationException();
					}
					confirmationDialogBox = null;
				}
				else
				{
					return;
				}
			}

			// While any sub-form is visible, the menu's texts and buttons fade out at one unit per
			// second and the rest of the update is skipped. When none is visible, they fade back
			// in.
			if ((chapterSelectionForm != null && chapterSelectionForm.IsVisible) || (optionsForm != null && optionsForm.IsVisible) || (howToPlayForm != null && howToPlayForm.IsVisible) || (creditsForm != null && creditsForm.IsVisible) || (extrasForm != null && extrasForm.IsVisible))
			{
				hintTextBox.Opacity -= elapsedTime;
				selectedButtonGuideTextBox.Opacity -= elapsedTime;
				foreach (MainMenuButton button in buttons)
				{
					button.Opacity -= elapsedTime;
				}
				return;
			}
			else
			{
				hintTextBox.Opacity += elapsedTime;
				selectedButtonGuideTextBox.Opacity += elapsedTime;
				foreach (MainMenuButton button in buttons)
				{
					button.Opacity += elapsedTime;
				}
			}

			// This runs every update, not only on change. Game effects, music and speech are
			// paused while the menu is enabled, and UI sounds are paused while it is not.
			if (Enabled)
			{
				gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Pause();
				gameServices.AudioServices.AudioCategories[AudioCategories.Music].Pause();
				gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Pause();
				gameServices.AudioServices.AudioCategories[AudioCategories.UI].Resume();
			}
			else
			{
				gameServices.AudioServices.AudioCategories[AudioCategories.Effect].Resume();
				gameServices.AudioServices.AudioCategories[AudioCategories.Music].Resume();
				gameServices.AudioServices.AudioCategories[AudioCategories.Speech].Resume();
				gameServices.AudioServices.AudioCategories[AudioCategories.UI].Pause();
			}

			if (IsVisible && gameServices.CurrentPlayer != null)
			{
				// Trial players who may purchase see the buy prompt instead of the navigation
				// hint. The same condition gates the marketplace key in CheckForUserInput.
				if (Guide.IsTrialMode && gameServices.CurrentPlayer.Privileges.AllowPurchaseContent)
				{
					hintTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("BuyNow");
				}
				else
				{
					hintTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("ChangeMenuChoice");
				}
			}

			if (Enabled)
			{
				musicPlayer.Update(elapsedTime);

				// On the first enabled frame after being hidden, the form restarts from opacity 0
				// and then rises by elapsedTime / blendDuration each update.
				if (!IsVisible)
				{
					Opacity = 0f;
					IsVisible = true;
				}
				else
				{
					Opacity += elapsedTime / blendDuration;
				}

				// Continue is offered when a storage device and a latest save exist, or when a
				// scene is being played. An ended game hides it regardless.
				if ((gameServices.DiskServices.StorageDevice != null && gameServices.SaveAndLoadServices.LatestSave != null) || (gameStateManager.CurrentGameState == GameStates.Playing && gameStateManager.CurrentScene != null))
				{
					continueButton.IsVisible = true;
				}
				else
				{
					continueButton.IsVisible = false;
				}

				if (gameStateManager.GameEnded)
				{
					continueButton.IsVisible = false;
				}

				// This keeps the selection off a hidden Continue by moving it to New Game.
				if (!continueButton.IsVisible && currentSelectedButtonIndex == 0)
				{
					currentSelectedButtonIndex = 1;
				}

				// This fires only on the transition to enabled. Any button flagged selected is
				// cleared, and Continue becomes the selection.
				if (!previousEnableState && continueButton.IsVisible)
				{
					buttons[currentSelectedButtonIndex].IsSelected = false;
					currentSelectedButtonIndex = 0;
					continueButton.IsSelected = true;
				}

				UpdateSelectedButtonGuideTextBox();
			}
			else
			{
				// The form is hidden once opacity drops to float.Epsilon or below, and opacity is
				// set to exactly 0, so the next enable starts cleanly.
				if (IsVisible)
				{
					Opacity -= elapsedTime / blendDuration;
					if (Opacity <= float.Epsilon)
					{
						Opacity = 0f;
						IsVisible = false;
					}
				}
			}

			// With blendDuration 1, input starts about half a second after enabling. Before that,
			// opacity is at most 0.5.
			if (Enabled && Opacity > 0.5f)
			{
				CheckForUserInput();
			}

			previousEnableState = Enabled;
		}

		/// <summary>
		/// Nothing is read without a current player. During play with a scene loaded, Back or Menu
		/// closes the menu and skips all other input that update.
		/// </summary>
		void CheckForUserInput()
		{
			if (gameServices.CurrentPlayer == null)
			{
				return;
			}

			if (gameStateManager.CurrentGameState == GameStates.Playing && gameStateManager.CurrentScene != null)
			{
				if (gameServices.InputServices.IsKeyPressed(GameActionKey.Back) ||
				gameServices.InputServices.IsKeyPressed(GameActionKey.Menu))
				{
					Enabled = false;
					return;
				}
			}

			if (Guide.IsTrialMode && gameServices.CurrentPlayer.Privileges.AllowPurchaseContent)
			{
				if (gameServices.InputServices.IsKeyPressed(GameActionKey.PrimaryItemAction))
				{
					Guide.ShowMarketplace(gameServices.CurrentPlayer.PlayerIndex);
				}
			}

			// The flag is cleared, the index is moved, then the flag is set again, so the button
			// at the final index ends up selected. Up clamps at 0 and then skips a hidden
			// Continue. Down clamps at 6. The cue still plays when clamped: Up on New Game with
			// Continue hidden stays at 1 and plays "UI - Menu 2".
			buttons[currentSelectedButtonIndex].IsSelected = false;

			if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitUp))
			{
				currentSelectedButtonIndex--;
				if (currentSelectedButtonIndex < 0)
				{
					currentSelectedButtonIndex = 0;
				}

				if (currentSelectedButtonIndex == 0 && !continueButton.IsVisible)
				{
					currentSelectedButtonIndex = 1;
				}

				PlayButtonSound(currentSelectedButtonIndex);
			}

			if (gameServices.InputServices.IsKeyPressed(GameActionKey.UnitDown))
			{
				currentSelectedButtonIndex++;
				if (currentSelectedButtonIndex >= buttons.Length)
				{
					currentSelectedButtonIndex = buttons.Length - 1;
				}
				PlayButtonSound(currentSelectedButtonIndex);
			}

			buttons[currentSelectedButtonIndex].IsSelected = true;

			if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
			{
				PlayButtonSound(currentSelectedButtonIndex);

				switch (currentSelectedButtonIndex)
				{
					// With no scene, or while a scene is loading, this loads the latest save.
					// Without a storage device it returns and the menu stays enabled. Otherwise it
					// only disables the menu, which resumes the current game.
					case 0:
						if (gameStateManager.CurrentGameState == GameStates.LoadingNewScene || gameStateManager.CurrentScene == null)
						{
							if (gameServices.DiskServices.StorageDevice == null)
							{
								return;
							}

							RaiseLoadGame(gameServices.SaveAndLoadServices.LatestSave);
							Enabled = false;
						}
						else
						{
							Enabled = false;
						}
						break;
					case 1:
						// When Continue is shown, there is progress to lose, so a confirmation
						// comes first. OnUpdate opens chapter selection on Yes. Otherwise chapter
						// selection opens directly and is reused once created.
						if (continueButton.IsVisible)
						{
							confirmationDialogBox = new NewGameConfirmationDialogBox(gameServices);
							confirmationDialogBox.ZOrder.RelativeValue = ZOrder.RelativeValue + 1;
							gameServices.UIServices.Screen.Forms.Add(confirmationDialogBox);
						}
						else
						{
							if (chapterSelectionForm == null)
							{
								chapterSelectionForm = new ChapterSelectionForm(gameServices);
								gameServices.UIServices.Screen.Forms.Add(chapterSelectionForm);
								chapterSelectionForm.ZOrder.RelativeValue = ZOrder.RelativeValue + 1;
								chapterSelectionForm.AChapterSelected += OnAChapterSelected;
							}
							chapterSelectionForm.Enabled = true;
						}
						break;
					case 2:
						// The ZOrder offsets above this form are +1 for dialogs and chapter
						// selection, +2 for options and credits, +3 for how-to-play and +4 for
						// extras.
						if (optionsForm == null)
						{
							optionsForm = new OptionsForm(gameServices);
							gameServices.UIServices.Screen.Forms.Add(optionsForm);
							optionsForm.ZOrder.RelativeValue = ZOrder.RelativeValue + 2;
						}
						optionsForm.Enabled = true;
						break;
					case 3:
						if (howToPlayForm == null)
						{
							howToPlayForm = new HowToPlayForm(gameServices);
							gameServices.UIServices.Screen.Forms.Add(howToPlayForm);
							howToPlayForm.ZOrder.RelativeValue = ZOrder.RelativeValue + 3;
						}
						howToPlayForm.Enabled = true;
						break;
					case 4:
						ShowCredits();
						break;
					case 5:
						if (extrasForm == null)
						{
							extrasForm = new FreedomQuest.Common.UI.Extras.ExtrasForm(gameServices);
							gameServices.UIServices.Screen.Forms.Add(extrasForm);
							extrasForm.ZOrder.RelativeValue = ZOrder.RelativeValue + 4;
						}
						extrasForm.Enabled = true;
						break;
					case 6:
						// With a scene loaded, quitting asks first, and OnUpdate raises QuitGame
						// on Yes. Without a scene, it quits immediately.
						if (gameStateManager.CurrentScene != null)
						{
							confirmationDialogBox = new ExitGameConfirmationDialogBox(gameServices);
							confirmationDialogBox.ZOrder.RelativeValue = ZOrder.RelativeValue + 1;
							gameServices.UIServices.Screen.Forms.Add(confirmationDialogBox);
						}
						else
						{
							RaiseQuitGame();
						}
						break;
				}
			}
		}

		/// <summary>
		/// This does nothing while no credits form has been assigned. The ZOrder is refreshed on
		/// every call.
		/// </summary>
		public void ShowCredits()
		{
			if (creditsForm != null)
			{
				creditsForm.ZOrder.RelativeValue = ZOrder.RelativeValue + 2;
				creditsForm.Enabled = true;
			}
		}

		void PlayButtonSound(int buttonIndex)
		{
			// Button index i plays cue i+1, so the seven buttons map to "UI - Menu 1" through "UI
			// - Menu 7".
			gameServices.AudioServices.AudioManager.PlayCue("UI - Menu " + (buttonIndex+1));
		}

		void OnAChapterSelected(object sender, EventArgs e)
		{
			// Without a storage device, the selection is ignored and the chapter form stays open.
			if (gameServices.DiskServices.StorageDevice == null)
			{
				return;
			}

			RaiseLoadGame(chapterSelectionForm.SelectedChapter.SaveFile);
			Enabled = false;
		}
		#endregion

		#region Initialize
		void Initialize()
		{
			// The layout uses a 1280x720 virtual resolution. Buttons are centred horizontally, 40
			// pixels apart from y = 350 to y = 590.
			OriginalResolution = new Size(1280, 720);
			this.Opacity = 0;


			background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
			background.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/Background");
			background.Anchor = AnchorStyles.Center;
			background.ZOrder.RelativeValue = -1;
			Controls.Add(background);

			hintTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			hintTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			hintTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("ChangeMenuChoice");
			hintTextBox.Anchor = AnchorStyles.Bottom;
			hintTextBox.ZOrder.RelativeValue = 1;
			hintTextBox.Location = new Vector2(830, 600);
			hintTextBox.TextAreaSize = new Size(350, 50);
			hintTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
			hintTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Far;
			hintTextBox.Format.ShadowColor = new Color(0, 0, 0, 128);
			hintTextBox.Color = Color.White;
			Controls.Add(hintTextBox);

			gameLogo = new GameLogoControl(gameServices);
			gameLogo.Location = new Vector2((OriginalResolution.Width - gameLogo.Size.Width) / 2, 100);
			gameLogo.Anchor = AnchorStyles.None;
			gameLogo.ZOrder.RelativeValue = 0;
			Controls.Add(gameLogo);

			continueButton = new MainMenuButton(gameServices, "UI_ContinueButton", false);
			continueButton.Location = new Vector2((OriginalResolution.Width - continueButton.Size.Width) / 2, 350);
			Controls.Add(continueButton);
			buttons[0] = continueButton;

			newGameButton = new MainMenuButton(gameServices, "UI_NewGameButton", false);
			newGameButton.Location = new Vector2((OriginalResolution.Width - newGameButton.Size.Width) / 2, 390);
			Controls.Add(newGameButton);
			buttons[1] = newGameButton;

			optionsButton = new MainMenuButton(gameServices, "UI_OptionsButton", false);
			optionsButton.Location = new Vector2((OriginalResolution.Width - optionsButton.Size.Width) / 2, 430);
			Controls.Add(optionsButton);
			buttons[2] = optionsButton;

			howToPlayButton = new MainMenuButton(gameServices, "UI_HowToPlayButton", false);
			howToPlayButton.Location = new Vector2((OriginalResolution.Width - howToPlayButton.Size.Width) / 2, 470);
			Controls.Add(howToPlayButton);
			buttons[3] = howToPlayButton;

			creditsButton = new MainMenuButton(gameServices, "UI_CreditsButton", false);
			creditsButton.Location = new Vector2((OriginalResolution.Width - creditsButton.Size.Width) / 2, 510);
			Controls.Add(creditsButton);
			buttons[4] = creditsButton;

			extrasButton = new MainMenuButton(gameServices, "UI_ExtrasButton", false);
			extrasButton.Location = new Vector2((OriginalResolution.Width - extrasButton.Size.Width) / 2, 550);
			Controls.Add(extrasButton);
			buttons[5] = extrasButton;

			quitButton = new MainMenuButton(gameServices, "UI_QuitButton", false);
			quitButton.Location = new Vector2((OriginalResolution.Width - quitButton.Size.Width) / 2, 590);
			Controls.Add(quitButton);
			buttons[6] = quitButton;

			selectedButtonGuideTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			selectedButtonGuideTextBox.Color = Color.White;
			selectedButtonGuideTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			selectedButtonGuideTextBox.Text = gameServices.UIServices.ContentProvider.GetUsageText(string.Empty, GameInputActions.Interaction);
			selectedButtonGuideTextBox.Format.LineAlignment = SyroZo.UI.TextAlignment.Far;
			selectedButtonGuideTextBox.Format.VerticalAlignment = SyroZo.UI.TextAlignment.Far;
			selectedButtonGuideTextBox.Format.ShadowColor = new Color(0, 0, 0, 0);
			selectedButtonGuideTextBox.TextAreaSize = new Size(200, 50);
			selectedButtonGuideTextBox.ZOrder.RelativeValue = 1;
			Controls.Add(selectedButtonGuideTextBox);

			// Continue starts hidden with New Game selected, matching index 1. OnUpdate decides
			// later whether to show Continue.
			continueButton.IsVisible = false;
			newGameButton.IsSelected = true;
			currentSelectedButtonIndex = 1;
			UpdateSelectedButtonGuideTextBox();
		}

		void UpdateSelectedButtonGuideTextBox()
		{
			MainMenuButton selectedButton = buttons[currentSelectedButtonIndex];
			// The guide's right edge sits 5 pixels left of the selected button, centred vertically
			// on it. For a button 30 high, the 200x50 text area is placed at button.Location -
			// (205, 10).
			selectedButtonGuideTextBox.Location = selectedButton.Location - new Vector2(selectedButtonGuideTextBox.TextAreaSize.Width + 5, (selectedButtonGuideTextBox.TextAreaSize.Height - selectedButton.Size.Height) / 2);
		}
		#endregion
	}
}
