using System;
using FreedomQuest.Common.Services;
using SyroZo.UI.Forms;
using SyroZo.UI;
using SyroZo.Utilities.Core;
using SyroZo.GraphicalUI;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.SceneManagement.RenderManagement;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

using Tools.ContentObjects;
using FreedomQuest.Common.UI.Localization;

namespace FreedomQuest.Common.UI
{
	/// <summary>
	/// Form that asks the user to select pres a button in order to select the player.
	/// It also lets the user know that he can select a different player at any time
	/// during the game.
	/// </summary>
	internal class UserSelectionForm : Form
	{
		private const float totalTime        = 7.0f;
		private const float numberOfBlinks   = 2.5f;
		private const float blinkDuration    = 1.0f;
		private const float finalOpacity     = 0.5f;
		private const float autoSaveHintDuration = 2.0f;

		private GameServices gameServices;

		private PlayerIndex? playerTryingToSignInIndex = null;

		private bool enabled;

		private float time;
		private float autoSaveHintTime;

		private bool userSelected;
		private bool showStartHint;

		private GraphicalPictureBox background;

		private GraphicalTextBox startTextBox;
		private GraphicalTextBox startHintTextBox;
		private GraphicalPictureBox gamerPictureBox;
		private GraphicalTextBox continueTextBox;

		private GraphicalTextBox autoSaveHintTitle;
		private GraphicalTextBox autoSaveHintText;

		/// <summary>
		/// Initializes a new instance of the <see cref="UserSelectionForm"/> class.
		/// </summary>
		public UserSelectionForm(GameServices gameServices)
		{
			this.gameServices = gameServices;

			Initialize();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the form is enabled.
		/// </summary>
		/// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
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
		/// Gets or sets a value indicating whether the background should be displayed.
		/// </summary>
		public bool BackgroundEnabled { get; set; }

		protected override void OnUpdate(float elapsedTime)
		{
			// User is able to select a user
			if (Enabled)
			{
				// This is the 1st time it's displayed
				if (!IsVisible)
				{
					Opacity = 0.0f;
					IsVisible = true;

					// Reset the time, so we have an initial delay before
					// checking for user input
					time = 0;
					// Returning here skips input for the first visible frame, and time restarts at
					// zero so the 0.5 second delay below counts from when the form appears.
					return;
				}

				// User had already selected the player but the storage 
				// device has disconnected or the player has signed out,
				// so we must ask the player to select the profile again
				if (userSelected &&
					(gameServices.DiskServices.StorageDevice == null ||
					! gameServices.DiskServices.StorageDevice.IsConnected
					||
					gameServices.CurrentPlayer == null ||
					gameServices.CurrentPlayer.IsDisposed))
				{
					// Reset selection state
					userSelected = false;
					// Hide the continue prompt until a new player and device are chosen; the next
					// frame's input check runs the sign-in path again.
					continueTextBox.Opacity = 0;

					this.gamerPictureBox.Image = null;

					gameServices.CurrentPlayer = null;
					// Clearing the player and the device together keeps CheckForUserInput from
					// treating a half-valid pair as a finished selection.
					gameServices.DiskServices.ResetStorageDevivce();
				}

				// Measure elapsed time
				time = time + elapsedTime;

				UpdateTextOpacity(elapsedTime);

				// Add initial delay to wait for screen to appear
				if (time >= 0.5f)
				{
					// Input is ignored for the first half second after the form appears, so a
					// Start press still held from earlier does not select a player at once.
					CheckForUserInput();
				}

				if (BackgroundEnabled)
				{
					// Opacities grow by elapsed seconds, so each element fades in over about one
					// second; this code never caps them.
					background.Opacity += elapsedTime;
					autoSaveHintTitle.Opacity += elapsedTime;
					autoSaveHintText.Opacity += elapsedTime;

					autoSaveHintTime += elapsedTime;

					if (userSelected)
					{
						// The continue prompt stays transparent until the autosave hint has shown
						// for autoSaveHintDuration seconds, then fades in; at 2.5 s it sits at 0.5
						// opacity.
						continueTextBox.Opacity = autoSaveHintTime - autoSaveHintDuration;
					}
				}
			}
			// The gameplay has already began, so we have to remove this form
			else
			{
				if (! IsVisible)
				{
					return;
				}

				// Fades the whole form out at one unit per second once gameplay has begun.
				Opacity -= elapsedTime;

				// Reset the timer
				time = 0;
			}
		}

		/// <summary>
		/// Updates the text opacity.
		/// </summary>
		/// <param name="elapsedTime">The elapsed time since the last update.</param>
		private void UpdateTextOpacity(float elapsedTime)
		{
			if (BackgroundEnabled)
			{
				// User has already selected the storage device (and the player), so we 
				// don't need to ask to select the user
				if (userSelected)
				{
					startTextBox.Opacity = 0;
				}
				// Background is being shown, but the player hasn't selected a storage 
				// device or a player yet, so we display the instructions for doing so
				else
				{
					startTextBox.Opacity += elapsedTime;
				}
			}
			// Dark background not being shown, because the game has already began
			// so we display the press start to finish static
			// and make it pulse
			else if (time > blinkDuration)
			{
				// After the blink phase the prompt eases toward finalOpacity from either side and
				// is clamped, so it settles at 0.5 without overshooting.
				if (startTextBox.Opacity > finalOpacity)
				{
					startTextBox.Opacity -= elapsedTime;
					if (startTextBox.Opacity < finalOpacity)
					{
						startTextBox.Opacity = finalOpacity;
					}
				}
				else if (startTextBox.Opacity < finalOpacity)
				{
					startTextBox.Opacity += elapsedTime;
					if (startTextBox.Opacity > finalOpacity)
					{
						startTextBox.Opacity = finalOpacity;
					}
				}
			}
			// This is the first time background is not being shown, so we 
			// make "Press Start to finish" blink
			else if (time < blinkDuration)
			{
				// With numberOfBlinks 2.5 and blinkDuration 1.0, |sin(2.5πt)| peaks at t = 0.2,
				// 0.6 and 1.0, so there are 2.5 full-bright cycles in the first second.
				startTextBox.Opacity = (float)Math.Abs(Math.Sin(Math.PI * time * numberOfBlinks / blinkDuration));
			}

			// If we have to display the start hint message
			if (BackgroundEnabled && userSelected)
			{
				
				startHintTextBox.Opacity = 0;

				// Display profile image
				if (gameServices.CurrentPlayer != null && gamerPictureBox.Image == null)
				{
					Texture2D gamerPicture = gameServices.CurrentPlayer.GetProfile().GamerPicture;

					this.gamerPictureBox.Image = new NonLocalizedImage(
						new SimpleImage(gameServices.GraphicsServices.SceneManager.RenderServices, gamerPicture));
				}

			}
			// If a player is being signed in, display the start hint
			else if (showStartHint)
			{
				// The sign-in hint fades in and holds at finalOpacity while the Guide sign-in is
				// pending.
				startHintTextBox.Opacity += elapsedTime;

				if (startHintTextBox.Opacity > finalOpacity)
				{
					startHintTextBox.Opacity = finalOpacity;
				}

			}
			// Hide start hint control
			else
			{
				startHintTextBox.Opacity = 0;
			}
		}

		/// <summary>
		/// Checks for user input.
		/// </summary>
		private void CheckForUserInput()
		{
			// If there's no storage device available
			if (gameServices.DiskServices.StorageDevice == null ||
				!gameServices.DiskServices.StorageDevice.IsConnected ||
				gameServices.CurrentPlayer == null ||
				gameServices.CurrentPlayer.IsDisposed)
			{
				// If we have to complete the process of signing in using a player
				if (playerTryingToSignInIndex != null)
				{
					// If Guide has completed sign in
					if (!Guide.IsVisible)
					{
						// Search the signed in players until we find 
						// the player that started the process
						foreach (SignedInGamer gamer in Gamer.SignedInGamers)
						{
							if (gamer.PlayerIndex == playerTryingToSignInIndex)
							{
								gameServices.CurrentPlayer = gamer;

								GetStorageDevice();

								BackgroundEnabled = true;
								
								break;
							}
						}

						// Discard previous index
						playerTryingToSignInIndex = null;
					}
				}
				else
				{
					// All four pads are polled every frame; the loop stops at the first
					// Start press, so several presses in one frame keep the first pad's outcome.
					for (int i = 0; i <= (int)PlayerIndex.Four; ++i)
					{
						PlayerIndex playerIndex = (PlayerIndex)i;
						GamePadState gamePadState = GamePad.GetState(playerIndex);

						// Check whether Start button was pressed
						if (gamePadState.IsConnected)
						{
							if (gamePadState.IsButtonDown(Buttons.Start))
							{
								// Check if the player has signed in already
								SignedInGamer gamer = GetSingedInGamer(playerIndex);

								// If the player is already signed in
								if (gamer != null)
								{
									gameServices.CurrentPlayer = gamer;

									GetStorageDevice();

									BackgroundEnabled = true;
								}
								// Else we have to sign in the player
								else
								{
									// Guide.ShowSignIn runs asynchronously; the result is read on
									// a later frame, once Guide.IsVisible turns false.
									Guide.ShowSignIn(1, false);

									// Save the index of the player we want to sign in to 
									// use after the guide has completed the sign in process
									playerTryingToSignInIndex = playerIndex;

									// Show start hint 
									showStartHint = true;
								}

								break;
							}
						}
					}
				}			
			}
			else
			{
				// A valid player with a connected storage device counts as a completed selection.
				userSelected = true;

				// Check for input delay
				if (autoSaveHintTime > autoSaveHintDuration)
				{
					if (gameServices.InputServices.IsKeyPressed(Control.GameActionKey.Interaction))
					{
						// Disabling the form starts its fade-out and is what IntroComic.IsFinished
						// waits on.
						Enabled = false;
					}
				}
			}
		}

		/// <summary>
		/// Gets the single signed in gamer.
		/// </summary>
		/// <param name="playerIndex">The player index.</param>
		/// <returns>Instance of the player identified with the specifid controller.</returns>
		private SignedInGamer GetSingedInGamer(PlayerIndex playerIndex)
		{
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				if (gamer.PlayerIndex == playerIndex)
				{
					return gamer;
				}
			}

			return null;
		}

		/// <summary>
		/// Gets the storage device if the profile selected has an associated
		/// storage device.
		/// </summary>
		private void GetStorageDevice()
		{
			// The flag is on only while the property is read, so the read can prompt for a device;
			// the returned value is discarded.
			gameServices.DiskServices.GetStorageDeviceIfNeeded = true;
			Microsoft.Xna.Framework.Storage.StorageDevice storageDevice = gameServices.DiskServices.StorageDevice;
			gameServices.DiskServices.GetStorageDeviceIfNeeded = false;
		}

		/// <summary>
		/// Checks whether the gamer selected should be allowed to play.
		/// </summary>
		/// <param name="gamer">The gamer.</param>
		/// <returns>
		/// <c>true</c> if gamer should be allowed to play, <c>false</c> otherwise.
		/// </returns>
		private bool CanPlayCommunityGame(SignedInGamer gamer)
		{
			return true;
		}

		/// <summary>
		/// Initializes this form.
		/// </summary>
		private void Initialize()
		{
			// Set resolution according to style guide
			OriginalResolution = new Size(1280, 720);

			// Background
			this.background = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
			this.background.Image = gameServices.UIServices.ContentProvider.GetImage("Main Menu/Background");
			this.background.Anchor = AnchorStyles.Center;
			this.background.ZOrder.RelativeValue = 0;
			this.background.Opacity = 0;
			// The background is tinted gray so the text drawn over it stands out.
			this.background.TintColor = Microsoft.Xna.Framework.Graphics.Color.Gray;
			this.Controls.Add(this.background);

			// Create start text
			startTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			startTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			startTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("StartGame");
			startTextBox.Anchor = AnchorStyles.Bottom;
			startTextBox.ZOrder.RelativeValue = 2;
			// The start prompt and the continue prompt share this position; their opacities are
			// driven so that only one is visible at a time.
			startTextBox.Location = new Vector2(440.0f, 560.0f);
			startTextBox.TextAreaSize = new Size(400, 50);
			startTextBox.Format.LineAlignment = TextAlignment.Near;
			startTextBox.Format.VerticalAlignment = TextAlignment.Near;
			startTextBox.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			startTextBox.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			this.Controls.Add(startTextBox);

			// Add hint for the xbox controller
			startHintTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			startHintTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			startHintTextBox.Text = gameServices.UIServices.ContentProvider.GetText("StartGameHint");
			startHintTextBox.Anchor = AnchorStyles.Bottom;
			startHintTextBox.ZOrder.RelativeValue = 2;
			startHintTextBox.Location = new Vector2(440.0f, 600.0f);
			startHintTextBox.TextAreaSize = new Size(400, 50);
			startHintTextBox.Format.LineAlignment = TextAlignment.Near;
			startHintTextBox.Format.VerticalAlignment = TextAlignment.Near;
			startHintTextBox.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			startHintTextBox.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			this.Controls.Add(startHintTextBox);

			// Profile image
			this.gamerPictureBox = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
			this.gamerPictureBox.Location = new Vector2(608, 490);
			this.gamerPictureBox.Anchor = AnchorStyles.Bottom;
			this.gamerPictureBox.ZOrder.RelativeValue = 2;
			this.Controls.Add(this.gamerPictureBox);

			// Create continue text
			this.continueTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			this.continueTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			this.continueTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("AutoSaveOK");
			this.continueTextBox.Anchor = AnchorStyles.Bottom;
			this.continueTextBox.ZOrder.RelativeValue = 2;
			this.continueTextBox.Location = new Vector2(440.0f, 560.0f);
			this.continueTextBox.TextAreaSize = new Size(400, 50);
			this.continueTextBox.Format.LineAlignment = TextAlignment.Near;
			this.continueTextBox.Format.VerticalAlignment = TextAlignment.Near;
			this.continueTextBox.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			this.continueTextBox.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			this.continueTextBox.Opacity = 0;
			this.Controls.Add(this.continueTextBox);

			// Autosave hint
			this.autoSaveHintTitle = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			this.autoSaveHintTitle.Font = gameServices.UIServices.ContentProvider.GetFont("BigFont");
			this.autoSaveHintTitle.Text = gameServices.UIServices.ContentProvider.GetText("AutoSaveHintTitle");
			this.autoSaveHintTitle.Anchor = AnchorStyles.Top;
			this.autoSaveHintTitle.ZOrder.RelativeValue = 2;
			this.autoSaveHintTitle.Location = new Vector2(440.0f, 200.0f);
			this.autoSaveHintTitle.TextAreaSize = new Size(400, 100);
			this.autoSaveHintTitle.Format.LineAlignment = TextAlignment.Near;
			this.autoSaveHintTitle.Format.VerticalAlignment = TextAlignment.Near;
			this.autoSaveHintTitle.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 0);
			this.autoSaveHintTitle.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			this.autoSaveHintTitle.Opacity = 0;
			this.Controls.Add(this.autoSaveHintTitle);

			this.autoSaveHintText = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			this.autoSaveHintText.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			this.autoSaveHintText.Text = gameServices.UIServices.ContentProvider.GetText("AutoSaveXBOX360HintText");
			this.autoSaveHintText.Anchor = AnchorStyles.Center;
			this.autoSaveHintText.ZOrder.RelativeValue = 2;
			this.autoSaveHintText.Location = new Vector2(240.0f, 250.0f);
			this.autoSaveHintText.TextAreaSize = new Size(800, 200);
			this.autoSaveHintText.Format.LineAlignment = TextAlignment.Near;
			this.autoSaveHintText.Format.VerticalAlignment = TextAlignment.Near;
			this.autoSaveHintText.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 0);
			this.autoSaveHintText.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			this.autoSaveHintText.Opacity = 0;
			this.Controls.Add(this.autoSaveHintText);
		}
	}
}
