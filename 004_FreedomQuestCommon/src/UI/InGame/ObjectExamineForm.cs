/*
 * Shows one game object alone at the world origin so the player can turn it and read its comment.
 * Show places the object, saves its bounding volume, picks the comment text, saves the scene's
 * ambient light and sets it to gray, then makes the form visible. Each OnUpdate then turns the
 * object with the camera stick, aims the primary camera at it, blinks the rotation hint and fades
 * the comment after a delay. This continues until the Back action calls Hide, which disables the
 * object, shows the inventory form again if that form is enabled, and restores the light saved by
 * the last Show.
 */
using System;
using SyroZo.UI.Forms;
using FreedomQuest.Common.Services;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Control;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement;
using FreedomQuest.Common.Characters;
using FreedomQuest.Common.Items;
using Microsoft.Xna.Framework;
using SyroZo.GraphicalUI;
using SyroZo.UI.Localization;
using SyroZo.UI;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement.RenderableNodes;

namespace FreedomQuest.Common.UI.InGame
{
	class ObjectExamineForm : Form
	{
		#region Members
		/// <summary>
		/// For the first blinkDuration seconds the hint's opacity is |sin(pi * t * numberOfBlinks /
		/// blinkDuration)|, so each pulse lasts 1.5 / 4 = 0.375 s. At t = 0.1875 the sine is at its
		/// peak, which gives an opacity of 1.
		/// </summary>
		const float numberOfBlinks = 4;
		const float blinkDuration = 1.5f;
		const float finalOpacity = 1;
		/// <summary>
		/// Radians per second at full stick deflection. Holding X at 1 for 0.5 s adds up to a
		/// quarter turn of yaw.
		/// </summary>
		const float rotationSpeed = MathHelper.Pi;

		private InventoryForm inventoryForm;
		private GameServices gameServices;
		private GameObject gameObject;
		/// <summary>
		/// Sets the camera distance in UpdateCamera. For characters it keeps the value taken in
		/// Show, because only other objects refresh it each frame.
		/// </summary>
		private IBoundingVolume boundingVolume;

		private float time;
		/// <summary>
		/// Seconds left before the comment starts to fade. Show sets it to 4.
		/// </summary>
		private float commentsVisibleTime;
		/// <summary>
		/// The scene's ambient light from before Show, so that Hide can put it back.
		/// </summary>
		private Color ambientLight;
		/// <summary>
		/// Holds only the yaw and pitch change for the current frame, not a running angle. Z stays
		/// 0.
		/// </summary>
		private Vector3 objectRotation = new Vector3();
		/// <summary>
		/// Direction from the camera's target to the camera. UpdateCamera normalizes it, and Show
		/// resets it.
		/// </summary>
		private Vector3 cameraDirection = new Vector3(0, 0, 1);
		private GraphicalTextBox changeViewTextBox;
		private GraphicalTextBox commentsTextBox;
		private GraphicalPictureBox commentsBackground;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes this item examination control.
		/// </summary>
		public ObjectExamineForm(InventoryForm inventoryForm, GameServices gameServices)
		{
			this.inventoryForm = inventoryForm;
			this.gameServices = gameServices;

			// Initialize all of the sub-controls.
			Initialize();
		}
		#endregion

		#region Methods

		/// <summary>
		/// Shows the form for 3d examination for the given object.
		/// </summary>
		/// <param name="gameObject">The game object to examine.</param>
		public void Show(GameObject gameObject)
		{
			if (gameObject == null)
			{
				throw new ArgumentNullException("gameObject");
			}

			if (gameObject.GraphicalObject == null)
			{
				throw new ApplicationException("The game object doesn't have a graphical object.");
			}

			// Place the object at the origin.
			this.gameObject = gameObject;
			this.gameObject.WorldTransformation = Matrix.Identity;
			this.gameObject.GraphicalObject.ModelSceneNode.Update( 0 ); // Necessary for collecting the right bounding box.
			// This volume must be read after the update above, so that it matches the object
			// placed at the origin.
			boundingVolume = gameObject.GraphicalObject.ModelSceneNode.BoundingVolume;
			cameraDirection = new Vector3(0, 0, 1);
			objectRotation = new Vector3();
			commentsTextBox.Opacity = finalOpacity;
			commentsBackground.Opacity = finalOpacity;
			commentsBackground.IsVisible = true;
			commentsVisibleTime = 4;
			
			// Set the comments based on whether the game object is an item or a character.
			if (gameObject is Item &&
				!String.IsNullOrEmpty((gameObject as Item).ItemProperties.CommentId))
			{
				commentsTextBox.Text = gameServices.UIServices.ContentProvider.GetText((gameObject as Item).ItemProperties.CommentId);
			}
			else if (gameObject is Character &&
				!String.IsNullOrEmpty((gameObject as Character).ItemProperties.CommentId))
			{
				commentsTextBox.Text = gameServices.UIServices.ContentProvider.GetText((gameObject as Character).ItemProperties.CommentId);
			}
            else
            {
                // With no comment, the box is emptied and its background hidden. UpdateComments
                // still counts down and fades them.
                commentsTextBox.Text = null;
                commentsBackground.IsVisible = false;
            }

			// The light is saved before the override, so Hide can restore it. Calling Show twice
			// without Hide would save the gray light.
			ambientLight = gameServices.GraphicsServices.SceneManager.RenderServices.RenderParameters.AmbientLight;
			gameServices.GraphicsServices.SceneManager.RenderServices.RenderParameters.AmbientLight = Color.Gray;

			IsVisible = true;
			// Restarts the hint's blink sequence in UpdateOpacity.
			time = 0;
		}

		/// <summary>
		/// Closes this control.
		/// </summary>
		public void Hide()
		{
			IsVisible = false;
			if (gameObject != null)
			{
				// Turns off both flags, which UpdateObject sets back to true on every frame while
				// examining.
				gameObject.ThisEnabled = false;
				gameObject.OwnerEnabled = false;
			}
			gameObject = null;
			// Returns to the inventory only if the inventory form is still enabled.
			if (inventoryForm.Enabled)
			{
				inventoryForm.IsVisible = true;
			}
			gameServices.GraphicsServices.SceneManager.RenderServices.RenderParameters.AmbientLight = ambientLight;
		}

		/// <summary>
		/// Updates this game object.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		protected override void OnUpdate(float elapsedTime)
		{
			// If the form's not visible or don't have a game object to display, don't anything.
			if (!IsVisible ||
				gameObject == null)
			{
				return;
			}

			// This check runs before the updates, so none of them run in the frame where Hide
			// clears gameObject.
			if (gameServices.InputServices.IsKeyPressed(GameActionKey.Back))
			{
				Hide();
				return;
			}

			// The object turns first, so UpdateCamera aims at this frame's transform.
			UpdateObject(elapsedTime);
			UpdateCamera(elapsedTime);
			UpdateOpacity(elapsedTime);
			UpdateComments(elapsedTime);
		}
		#endregion

		#region Private helpers

		/// <summary>
		/// Updates the opacity of the text.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		private void UpdateOpacity(float elapsedTime)
		{
			time += elapsedTime;
			// When time equals blinkDuration exactly, neither branch runs and the opacity stays
			// the same for that frame.
			if (time > blinkDuration)
			{
				// After the blink, opacity moves toward finalOpacity at one unit per second and
				// stops at it. For example, 0.4 with 0.25 s elapsed becomes 0.65.
				if (changeViewTextBox.Opacity > finalOpacity)
				{
					changeViewTextBox.Opacity -= elapsedTime;
					if (changeViewTextBox.Opacity < finalOpacity)
					{
						changeViewTextBox.Opacity = finalOpacity;
					}
				}
				else if (changeViewTextBox.Opacity < finalOpacity)
				{
					changeViewTextBox.Opacity += elapsedTime;
					if (changeViewTextBox.Opacity > finalOpacity)
					{
						changeViewTextBox.Opacity = finalOpacity;
					}
				}
			}
			else if (time < blinkDuration)
			{
				// The blink value changes by frame, so the end of the blink can leave any opacity.
				// The branch above then brings it to finalOpacity.
				changeViewTextBox.Opacity = (float)Math.Abs(Math.Sin(Math.PI * time * numberOfBlinks / blinkDuration));
			}
		}

		/// <summary>
		/// Updates the game object's rotation according to the user's input.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		private void UpdateObject(float elapsedTime)
		{
			gameObject.ThisEnabled = true;
			gameObject.OwnerEnabled = true;

			// Stick X drives yaw (negated) and stick Y drives pitch. Both scale with frame time,
			// so the turn speed does not depend on frame rate.
			objectRotation.X = -gameServices.InputServices.CameraStick.X * elapsedTime * rotationSpeed;
			objectRotation.Y = gameServices.InputServices.CameraStick.Y * elapsedTime * rotationSpeed;

			// Multiplying on the right applies the change after the current transform, so the
			// object turns about world axes through the origin where Show placed it.
			gameObject.WorldTransformation *= Matrix.CreateFromYawPitchRoll(objectRotation.X, objectRotation.Y, objectRotation.Z);

			// This form updates the object itself, with the same elapsed time it received.
			gameObject.Update(elapsedTime);
		}

		/// <summary>
		/// Updates the camera to look at the game object.
		/// </summary>
		private void UpdateCamera(float elapsedTime)
		{
			CameraSceneNode primaryCamera = gameServices.GraphicsServices.SceneManager.PrimaryCamera as CameraSceneNode;

			if (gameObject is Character)
			{
				float charHeight = (gameObject as Character).CharacterProperties.PhysicalProperties.Height;
				// Aims at a point half the character's height above its origin, moved by its
				// current transform.
				primaryCamera.Target = Vector3.Transform(new Vector3(0, charHeight / 2, 0), gameObject.WorldTransformation);
			}
			else
			{
				// Read again each frame because turning the object changes its bounds.
				boundingVolume = gameObject.GraphicalObject.ModelSceneNode.BoundingVolume;
				primaryCamera.Target = boundingVolume.Center;
			}

			// The camera sits Extent units from the target along the direction. A target of
			// (0,1,0) with an Extent of 2 puts the camera at (0,1,2).
			primaryCamera.Position = primaryCamera.Target + (Vector3.Normalize(cameraDirection) * boundingVolume.Extent);
		}

		/// <summary>
		/// Updates the comment's opacity.
		/// </summary>
		/// <param name="elapsedTime">Elapsed time since last update.</param>
		private void UpdateComments(float elapsedTime)
		{
			commentsVisibleTime -= elapsedTime;
			// After the 4-second delay, the text and its background lose one unit of opacity per
			// second. From full opacity they vanish about 5 s after Show.
			if (commentsVisibleTime <= 0)
			{
				commentsTextBox.Opacity -= elapsedTime;
				commentsBackground.Opacity -= elapsedTime;
			}
		}

		/// <summary>
		/// Initializes the forms sub-controls.
		/// </summary>
		private void Initialize()
		{
			// Locations and sizes below are in 1280x720 units. ZOrder values 0 to 5 stack, from
			// bottom to top: background, back hint, rotation hint, comment background and comment
			// text.
			OriginalResolution = new SyroZo.Utilities.Core.Size(1280, 720);
			Opacity = finalOpacity;

			GraphicalPictureBox backgroundImage = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
			backgroundImage.Image = gameServices.UIServices.ContentProvider.GetImage("In-Game/Inventory/ExamineBackground");
			backgroundImage.Anchor = AnchorStyles.Bottom;
			backgroundImage.ZOrder.RelativeValue = 0;
			backgroundImage.IsBackgroundUI = true;
			Controls.Add(backgroundImage);

			GraphicalTextBox backTextBlock = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			backTextBlock.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			backTextBlock.Text = gameServices.UIServices.ContentProvider.GetGuideText("InventoryBack");
			backTextBlock.Anchor = AnchorStyles.Bottom;
			backTextBlock.ZOrder.RelativeValue = 2;
			backTextBlock.Location = new Vector2(100, 600);
			backTextBlock.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
			backTextBlock.Format.LineAlignment = TextAlignment.Far;
			backTextBlock.Format.VerticalAlignment = TextAlignment.Near;
			backTextBlock.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			backTextBlock.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			Controls.Add(backTextBlock);

			changeViewTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			changeViewTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			changeViewTextBox.Text = gameServices.UIServices.ContentProvider.GetGuideText("ExaminationRotation");
			changeViewTextBox.Anchor = AnchorStyles.Bottom;
			changeViewTextBox.ZOrder.RelativeValue = 3;
			changeViewTextBox.Location = new Vector2(880, 600);
			changeViewTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size(300, 50);
			changeViewTextBox.Format.LineAlignment = TextAlignment.Center;
			changeViewTextBox.Format.VerticalAlignment = TextAlignment.Near;
			changeViewTextBox.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			changeViewTextBox.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			Controls.Add(changeViewTextBox);

			commentsBackground = new GraphicalPictureBox(gameServices.GraphicsServices.SceneManager);
			commentsBackground.Image = gameServices.UIServices.ContentProvider.GetImage("In-Game/Inventory/Comments");
			commentsBackground.Anchor = AnchorStyles.Bottom;
			commentsBackground.Location = new Vector2(254, 450);
			commentsBackground.ZOrder.RelativeValue = 4;
			Controls.Add(commentsBackground);

			commentsTextBox = new GraphicalTextBox(gameServices.GraphicsServices.SceneManager);
			commentsTextBox.Font = gameServices.UIServices.ContentProvider.GetFont("SmallFont");
			commentsTextBox.Anchor = AnchorStyles.Bottom;
			commentsTextBox.ZOrder.RelativeValue = 5;
			commentsTextBox.Location = new Vector2(240, 485);
			commentsTextBox.TextAreaSize = new SyroZo.Utilities.Core.Size(708, 55);
			commentsTextBox.Format.LineAlignment = TextAlignment.Near;
			commentsTextBox.Format.VerticalAlignment = TextAlignment.Near;
			commentsTextBox.Format.ShadowColor = new Microsoft.Xna.Framework.Graphics.Color(0, 0, 0, 128);
			commentsTextBox.Color = Microsoft.Xna.Framework.Graphics.Color.White;
			Controls.Add(commentsTextBox);
		}
		#endregion
	}
}
