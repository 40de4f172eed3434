using SyroZo.UI.Forms;
using SyroZo.UI;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.UI
{
	/// <summary>
	/// This class is a menu that shows the team-logo in the beginning of the game.
	/// </summary>
	class TeamLogoForm : Form
	{
		private GameServices gameServices;
		private bool enabled;
		/// <summary>
		/// Seconds since the form became visible; they drive the logo sequence.
		/// </summary>
		private float time;
		
		private TeamLogoControl teamLogo;
		private GraphicalTextBox presents;

		/// <summary>
		/// Initializes the team logo form.
		/// </summary>
		/// <param name="gameServices">The game services.</param>
		public TeamLogoForm(GameServices gameServices)
		{
			this.gameServices = gameServices;
			Initialize();
		}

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

		/// <summary>
		/// Updates this form using the update-event-arguments.
		/// </summary>
		/// <param name="elapsedTime">The update-event-arguments.</param>
		protected override void OnUpdate(float elapsedTime)
		{
			if (enabled)
			{
				// On the first enabled update the form becomes visible fully transparent and
				// restarts the timeline.
				if (!IsVisible)
				{
					Opacity = 0;
					IsVisible = true;
					time = 0;
				}
				else
				{
					time += elapsedTime;
					// The form fades in at 1 opacity per second, so it is opaque after about one
					// second.
					Opacity += elapsedTime;
					// Timeline: from 4 s "Presents" appears under the logo, and after 7 s both
					// fade out at 1 per second.
					if (time > 7f)
					{
						teamLogo.Opacity -= elapsedTime;
						presents.Opacity -= elapsedTime;
					}
					else if (time > 4f)
					{
						// The location is divided by GlobalScale because CurrentLocation is scaled
						// while Location takes unscaled coordinates; it is recomputed each frame
						// so it follows the logo's anchored position.
						presents.Location = new Microsoft.Xna.Framework.Vector2(teamLogo.CurrentLocation.X / teamLogo.GlobalScale, teamLogo.CurrentLocation.Y / teamLogo.GlobalScale + teamLogo.Size.Height);
						presents.Opacity += elapsedTime;
					}
				}
			}
			else
			{
				if (!IsVisible)
				{
					return;
				}

				// When disabled, the form fades out; it stays visible and keeps being updated.
				Opacity -= elapsedTime;
				time = 0;
			}

			base.OnUpdate(elapsedTime);
		}

		#region Private helpers
		/// <summary>
		/// Initializes this form's controls.
		/// </summary>
		private void Initialize()
		{
			// Control positions assume a 1280x720 layout.
			OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);
			Opacity = 0;

			teamLogo = new TeamLogoControl(gameServices);
			teamLogo.Anchor = AnchorStyles.Bottom;
			Controls.Add(teamLogo);

			presents = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			presents.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			presents.Text = gameServices.UIServices.ContentProvider.GetText("Presents");
			presents.TextAreaSize = new SyroZo.Utilities.Core.Size(teamLogo.Size.Width, 50);
			presents.Format.LineAlignment = TextAlignment.Near;
			presents.Format.VerticalAlignment = TextAlignment.Near;
			presents.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			presents.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			presents.Opacity = 0;
			presents.Anchor = AnchorStyles.None;
			Controls.Add(presents);
		}
		#endregion
	}
}
