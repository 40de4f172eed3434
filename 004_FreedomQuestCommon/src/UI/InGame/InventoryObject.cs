/*
 * Places one inventory entry's thumbnail or portrait in a horizontal strip centred on the parent
 * control, drawing the selected entry larger than the others. The constructor builds a picture box
 * and adds it to the parent's children. The owner then sets Index and calls Update every frame.
 * Update eases location and scale with a smooth step from the last settled values toward
 * DesiredLocation and DesiredScale, which both depend on Index and the parent's SelectedIndex.
 * Remove takes the picture box back out of the parent.
 */
using System;
using SyroZo.UI;
using Microsoft.Xna.Framework;
using SyroZo.UI.Forms;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.GraphicalUI;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Items;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.UI.Localization;
using SyroZo.UI.Localization;

namespace FreedomQuest.Common.UI.InGame
{
	internal class InventoryObject
	{
		/// <summary>
		/// Seconds a move or resize takes to go from its last settled value to its target.
		/// </summary>
		private const float blendDuration = 0.5f;
		private const float spaceBetweenTwoObject = 50f;
		private const float selectedSize = 256f;
		private const float normalSize = 114f;

		/// <summary>
		/// Provides the centre (Size), the SelectedIndex that all positions are measured from, and
		/// the Children collection that holds the picture box.
		/// </summary>
		private InventoryObjectsControl parent;
		private SceneManager sceneManager;
		private float time;
		/// <summary>
		/// Lets the first real Index change snap the picture into place instead of animating from
		/// the position it had for index 0.
		/// </summary>
		private bool firstUpdate = true;
		private Vector2 currentLocation;
		private Vector2 currentScale;
		private int previousIndex;
		/// <summary>
		/// Start points of the current blend, taken again whenever the target moves.
		/// </summary>
		private Vector2 lastValidLocation;
		private Vector2 lastValidScale;
		private int previousSelectedIndex;
		private bool inTransition = true;

		private GameObject gameObject;
		private int index;

		private GraphicalPictureBox pictureBox;

		public InventoryObject (InventoryObjectsControl parent, SceneManager sceneManager, GameObject gameObject)
		{
			this.parent = parent;
			this.sceneManager = sceneManager;
			this.gameObject = gameObject;

			this.previousIndex = parent.SelectedIndex;

			Initialize ();
		}

		public void Update (float elapsedTime)
		{
			// Both targets are read before anything changes so that the comparison and the blend
			// use the same values.
			Vector2 desiredLocation = DesiredLocation;
			Vector2 desiredScale = DesiredScale;

			// Fades the picture in over about one second after Initialize set its opacity to 0.
			pictureBox.Opacity += elapsedTime;

			inTransition = desiredLocation != currentLocation || desiredScale != currentScale;

			// Already at the target, so the current values become the new start points and the
			// timer is cleared.
			if (!inTransition) {
				lastValidLocation = currentLocation;
				lastValidScale = currentScale;
				time = 0f;
				previousIndex = index;
				return;
			}

			// A change of this entry's index or of the selection restarts the blend from wherever
			// the picture is now, so it does not jump.
			if (index != previousIndex) {
				time = 0f;
				lastValidLocation = currentLocation;
				lastValidScale = currentScale;
			}

			if (previousSelectedIndex != parent.SelectedIndex) {
				time = 0f;
				lastValidLocation = currentLocation;
				lastValidScale = currentScale;
			}

			time += elapsedTime;

			float blendingValue = MathHelper.Clamp (time / blendDuration, 0f, 1f);

			currentLocation = new Vector2 (
				MathHelper.SmoothStep (lastValidLocation.X, desiredLocation.X, blendingValue),
				MathHelper.SmoothStep (lastValidLocation.Y, desiredLocation.Y, blendingValue)
			);
			pictureBox.Location = currentLocation;

			currentScale = new Vector2 (
				MathHelper.SmoothStep (lastValidScale.X, desiredScale.X, blendingValue),
				MathHelper.SmoothStep (lastValidScale.Y, desiredScale.Y, blendingValue)
			);
			pictureBox.Scale = currentScale;

			// Clearing the timer at the end keeps a later blend toward a new target from starting
			// out already finished.
			if (blendingValue == 1f) {
				time = 0;
			}

			// Reports the entry as settled once the eased value is past halfway, before it has
			// fully stopped moving.
			if (blendingValue >= 0.5) {
				inTransition = false;
			}

			previousIndex = index;
			previousSelectedIndex = parent.SelectedIndex;
		}

		public void Remove ()
		{
			pictureBox.IsVisible = false;
			parent.Children.Remove (pictureBox);
		}

		public GameObject GameObject {
			get {
				return gameObject;
			}
		}

		public bool InTransition {
			get {
				return inTransition;
			}
		}

		public bool IsSelected {
			get {
				return index == parent.SelectedIndex;
			}
		}

		public int Index {
			get {
				return index;
			}
			set {
				// Setting the same value keeps the animation going without restarting it.
				if (value == index) {
					return;
				}

				index = value;

				if (firstUpdate) {
					firstUpdate = false;
					pictureBox.Location = currentLocation = lastValidLocation = DesiredLocation;
					pictureBox.Scale = currentScale = lastValidScale = DesiredScale;
				}

				// Restarts the blend from the current values toward the target for the new index.
				time = 0;
				lastValidLocation = currentLocation;
				lastValidScale = currentScale;
			}
		}

		public Vector2 DesiredLocation {
			get {
				Vector2 result = new Vector2 ();

				result.Y = parent.Size.Height / 2;
				result.X = parent.Size.Width / 2;

				// Offset from the centre is half the selected size, plus one gap per step of
				// distance, plus the normal-size widths in between. For distance 1 that is 128 +
				// 50 + 57 = 235, and for distance 2 it is 128 + 100 + 171 = 399, so neighbours sit
				// 164 apart, which is 114 + 50.
				if (index != parent.SelectedIndex) {
					int distance = Math.Abs (parent.SelectedIndex - index);
					float objectOffset = selectedSize / 2 + distance * spaceBetweenTwoObject + (distance * 2 - 1) * normalSize / 2;

					if (index < parent.SelectedIndex) {
						result.X -= objectOffset;
					} else {
						result.X += objectOffset;
					}
				}

				return result;
			}
		}

		public Vector2 DesiredScale {
			get {
				// Scales the image to a fixed on-screen size whatever its pixel size. For a
				// 128×128 image this gives 2 when selected and 0.890625 otherwise.
				if (IsSelected) {
					return new Vector2 (
						selectedSize / pictureBox.Image.Value.Size.Width,
						selectedSize / pictureBox.Image.Value.Size.Height
					);
				} else {
					return new Vector2 (
						normalSize / pictureBox.Image.Value.Size.Width,
						normalSize / pictureBox.Image.Value.Size.Height
					);
				}
			}
		}

		private void Initialize ()
		{
			pictureBox = new GraphicalPictureBox (sceneManager);
			pictureBox.Image = GetObjectImage ();
			pictureBox.ZOrder.RelativeValue = 2;
			pictureBox.Anchor = AnchorStyles.Center;
			// Sets the pivot to the middle of the image, so location and scale act around its
			// centre.
			pictureBox.Center = new Vector2 (pictureBox.Image.Value.Size.Width / 2, pictureBox.Image.Value.Size.Height / 2);
			// Index is still 0 here, so this first placement is temporary until Index is set.
			pictureBox.Location = lastValidLocation = DesiredLocation;
			pictureBox.Scale = lastValidScale = DesiredScale;
			pictureBox.Opacity = 0;

			parent.Children.Add (pictureBox);
		}

		private ILocalizedContent<IImage> GetObjectImage ()
		{
			Texture2D texture;

			// Only items (thumbnail) and characters (portrait) are supported. Any other object, or
			// one without a texture, makes construction throw.
			if (gameObject is Item) {
				texture = (gameObject as Item).ItemProperties.ThumbnailImage;
			} else if (gameObject is Character) {
				texture = (gameObject as Character).CharacterProperties.PortraitImage;
			} else {
				throw new ApplicationException ("Unexpected object type: " + gameObject.GetType ());
			}

			if (texture == null) {
				throw new ApplicationException ("The object doen't have an image.");
			}

			return new NonLocalizedImage (new SimpleImage (sceneManager.RenderServices, texture));
		}
	}
}
