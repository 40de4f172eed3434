/*
 * Shows a disk icon that fades in and blinks while Show is in effect, and fades away after Hide.
 * Each call to Show first fades the control's opacity down to zero and then back up. The disk
 * blinks only once the control is fully opaque.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;
using SyroZo.UI.Forms;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.UI.Localization;

namespace FreedomQuest.Common.UI.InGame
{
	internal class MiniSaveHintControl : CollectionControl
	{
		private const float blendDuration = 0.5f;
		/// <summary>
		/// With blinkDuration 1, the blink expression sweeps |sin| from 0 to 2.5π, which gives two
		/// and a half pulses that end at full opacity.
		/// </summary>
		private const float numberOfBlinks = 2.5f;
		private const float blinkDuration = 1f;

		private SceneManager sceneManager;
		private LocalizedContentProvider contentProvider;

		private bool enabled;
		private bool newData;
		private GraphicalPictureBox disk;

		/// <summary>
		/// Seconds spent blinking since the last Show. It starts counting only once the control is
		/// fully opaque.
		/// </summary>
		float blinkTime;

		public MiniSaveHintControl(SceneManager sceneManager, LocalizedContentProvider contentProvider)
		{
			this.sceneManager = sceneManager;
			this.contentProvider = contentProvider;

			Initialize();
		}

		public void Show()
		{
			this.enabled = true;
			this.newData = true;

			this.blinkTime = 0;
		}

		public void Hide()
		{
			enabled = false;
		}

		protected override void OnUpdate (float elapsedTime)
		{
			if (!enabled) {
				// Fades out in blendDuration, 0.5 s. Returning here also skips the disk update and
				// base.OnUpdate.
				Opacity -= elapsedTime / blendDuration;
				return;
			}

			// Fades out first so that a repeated Show restarts the fade-in and the blink.
			if (newData) {
				if (Opacity > 0) {
					Opacity -= elapsedTime / blendDuration;
				} else {
					newData = false;
				}
			} else {
				Opacity += elapsedTime / blendDuration;
			}

			UpdateDisk (elapsedTime);

			base.OnUpdate (elapsedTime);
		}

		public override Size Size {
			get {
				return disk.Size;
			}
		}

		private void Initialize ()
		{
			Opacity = 0f;

			disk = new GraphicalPictureBox (sceneManager);
			disk.Image = contentProvider.GetImage ("In-Game/Save/Disk");
			disk.Location = new Vector2 (0, 0);
			disk.Anchor = AnchorStyles.Center;
			disk.ZOrder.RelativeValue = 1;
			Children.Add (disk);
		}

		private void UpdateDisk (float elapsedTime)
		{
			// Keeps the disk fading until the control is fully shown, so the blink starts from a
			// clean state.
			if (Opacity < 1f) {
				disk.Opacity -= elapsedTime;
				return;
			}

			blinkTime += elapsedTime;

			if (blinkTime < blinkDuration) {
				disk.Opacity = (float)Math.Abs (Math.Sin (Math.PI * blinkTime * numberOfBlinks / blinkDuration));
			} else {
				disk.Opacity += elapsedTime;
			}
		}
	}
}
