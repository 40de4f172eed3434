using System;
using SyroZo.UI.Forms;
using SyroZo.UI;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Control;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.UI.InGame
{
	/// <summary>
	/// This class is a form that appears when the player is in a cut-scene.
	/// </summary>
	public class CutSceneForm : Form
	{
		#region Members
		/// <summary>
		/// The skip hint blinks 2.5 times in 1 s and then settles at 0.3 opacity.
		/// </summary>
		const float numberOfBlinks = 2.5f;
		const float blinkDuration = 1.0f;
		const float finalOpacity = 0.3f;
        private GameServices gameServices;
		private bool enabled;
		private float time;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes the cut scene form.
		/// </summary>
		/// <param name="gameServices">The game services.</param>
		public CutSceneForm(GameServices gameServices)
		{
            this.gameServices = gameServices;
            Initialize();
		}
        #endregion

		#region Properties
		/// <summary>
		/// Gets or sets a value indicating whether this form is enabled.
		/// </summary>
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
		#endregion

		#region Methods
		/// <summary>
		/// Updates this form using the update-event-arguments.
		/// </summary>
		/// <param name="elapsedTime">The update-event-arguments.</param>
		protected override void OnUpdate(float elapsedTime)
		{
			if (enabled)
			{
				if (!IsVisible)
				{
					Opacity = 0;
					IsVisible = true;
					time = 0;
					// The first enabled frame only shows the form, so the timeline starts at 0 on
					// the next update.
					return;
				}

				time += elapsedTime;
				UpdateOpacity(elapsedTime);
				// Input is ignored for the first 0.5 s so a press that started the scene does not
				// skip it at once.
				if (time >= 0.5f)
				{
					CheckForUserInput();
				}
			}
			else
			{
				if (!IsVisible)
				{
					return;
				}

				// When disabled, the form fades out at 1 per second but stays visible.
				Opacity -= elapsedTime;				
				time = 0;
			}
		}
		#endregion

		#region Private helpers

		/// <summary>
		/// Updates the opacity of the text.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		private void UpdateOpacity(float elapsedTime)
		{
			if (time > blinkDuration)
			{
				if (Opacity > finalOpacity)
				{
					Opacity -= elapsedTime;
					if (Opacity < finalOpacity)
					{
						Opacity = finalOpacity;
					}
				}
				else if (Opacity < finalOpacity)
				{
					Opacity += elapsedTime;
					if (Opacity > finalOpacity)
					{
						Opacity = finalOpacity;
					}
				}
			}
			else if (time < blinkDuration)
			{
				// |sin(pi * t * 2.5)| hits 0 at t = 0.4 and 0.8 and ends near 1 at t = 1, and then
				// eases toward 0.3.
				Opacity = (float)Math.Abs(Math.Sin(Math.PI * time * numberOfBlinks / blinkDuration));
			}
		}

		/// <summary>
		/// Checks for user input.
		/// </summary>
		private void CheckForUserInput()
		{
			if (gameServices.InputServices.IsKeyPressed(GameActionKey.Interaction))
			{
				// Skipping only clears the flag; the fade-out happens on later updates.
				enabled = false;
			}
		}

		/// <summary>
		/// Initializes this form's controls.
		/// </summary>
		private void Initialize()
		{
			OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);

			GraphicalTextBox skipTextBlock = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			skipTextBlock.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			skipTextBlock.Text = gameServices.UIServices.ContentProvider.GetGuideText("SkipCutScene");
			skipTextBlock.Anchor = AnchorStyles.Bottom;
			skipTextBlock.ZOrder.RelativeValue = 2;
			skipTextBlock.Location = new Vector2(100, 600);
			skipTextBlock.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
			skipTextBlock.Format.LineAlignment = TextAlignment.Far;
			skipTextBlock.Format.VerticalAlignment = TextAlignment.Near;
			skipTextBlock.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			skipTextBlock.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			Controls.Add(skipTextBlock);
		}
		#endregion
	}
}
