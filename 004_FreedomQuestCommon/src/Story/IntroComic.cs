using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using FreedomQuest.Common.UI;
using FreedomQuest.Common.Services;

using SyroZo.Audio;
using SyroZo.Utilities.Core;
using SyroZo.SceneManagement;
using SyroZo.SceneManagement.RenderableNodes;
using SyroZo.SceneManagement.RenderManagement;
using SyroZo.ContentObjects.AnimationPipeline;

using Tools.ContentObjects.GameObjectsPipeline;

namespace FreedomQuest.Common.Story
{
	/// <summary>
	/// Manages the intro comic that is shown at the beginning of the game.
	/// </summary>
	public class IntroComic
	{
		private const float originalAspectRation = 16f / 9f;

		private GameServices gameServices;

		private bool isFinished;

		private Cue musicCue;

		private UserSelectionForm userSelectionForm;
		private TeamLogoForm        teamLogoForm;

		GraphicalGameObject graphicalGameObject;
		AnimationController animationController;

		CameraHandle cameraPositionHandle;
		CameraHandle cameraTargetHandle;

		CameraHandle cameraUpVectorHandle;

		private CameraSceneNode camera;

		BlackBars blackBars;

		/// <summary>
		/// Initializes a new instance of the <see cref="IntroComic"/> class.
		/// </summary>
		public IntroComic(GameServices gameServices)
		{
			this.gameServices = gameServices;

			Initialize();
		}

		/// <summary>
		/// Gets a value indicating whether this intro is finished.
		/// </summary>
		/// <value>
		/// <c>true</c> if this intro is finished; otherwise, <c>false</c>.
		/// </value>
		public bool IsFinished
		{
			get
			{
				// The intro counts as finished only after playback has stopped and the player has
				// also confirmed on the selection form.
				return isFinished && ! userSelectionForm.Enabled;
			}
		}

		/// <summary>
		/// Starts the intro.
		/// </summary>
		public void Play()
		{
			// The form must start enabled, otherwise the user can't
			// select a profile, and the intro won't proceed
			gameServices.UIServices.Screen.Forms.Add(userSelectionForm);
			// The user selection form is added before the logo form.
			userSelectionForm.Enabled = true;

			gameServices.UIServices.Screen.Forms.Add(teamLogoForm);
			teamLogoForm.Enabled = true;

			// Add 3D object to scene
			graphicalGameObject.SceneNode.AddToRootSceneNode();

			// Start animation
			animationController.ElapsedTimeInSeconds = 0;

			// Add black bars
			blackBars.AddToAllUINodesParent();

			// Play music
			musicCue = gameServices.AudioServices.AudioManager.PlayCue("Music - IntroComic");
		}

		/// <summary>
		/// Updates the specified elapsed time.
		/// </summary>
		/// <param name="elapsedTime">The elapsed time.</param>
		public void Update(float elapsedTime)
		{
			if (isFinished)
			{
				return;
			}

			// Stop when the animation has ended or the user has made a selection
			if (animationController.ElapsedTimeInSeconds >= animationController.DurationInSeconds)
			{
				// Any of these conditions ends the comic; when Start is pressed and a player is
				// picked, BackgroundEnabled turns true and cuts the comic short.
				Stop();
				return;
			}
			if (! userSelectionForm.Enabled)
			{
				Stop();
				return;
			}
			if (userSelectionForm.BackgroundEnabled)
			{
				Stop();
				return;
			}

			// Resume the music if it was paused
			if (!musicCue.IsDisposed && !musicCue.IsStopped && musicCue.IsPaused)
			{
				musicCue.Resume();
			}

			UpdateCamera(elapsedTime);
		}

		/// <summary>
		/// Stops this instance, removing all controls from screen.
		/// </summary>
		public void Stop()
		{
			if (isFinished)
			{
				return;
			}

			// Mark as finished
			isFinished = true;

			if (userSelectionForm.Enabled)
			{
				// If the form is still waiting for a selection, it stays up and switches to its
				// dark background and autosave notice instead of closing.
				userSelectionForm.BackgroundEnabled = true;
			}
			else
			{
				userSelectionForm.Enabled = false;
				userSelectionForm.IsVisible = false;
				gameServices.UIServices.Screen.Forms.Remove(userSelectionForm);
			}
			
			teamLogoForm.Enabled = false;
			teamLogoForm.IsVisible = false;
			gameServices.UIServices.Screen.Forms.Remove(teamLogoForm);

			// Remove 3D object
			graphicalGameObject.SceneNode.RemoveFromParent();

			// Remove black bars
			blackBars.RemoveFromParent();

			// Stop the music if it's playing
			if (!musicCue.IsDisposed && !musicCue.IsStopped)
			{
				musicCue.Stop(AudioStopOptions.Immediate);
			}
		}

		/// <summary>
		/// Initializes this intro.
		/// </summary>
		private void Initialize()
		{
			// Initialize the form
			userSelectionForm = new UserSelectionForm(gameServices);

			// Enable the form
			userSelectionForm.IsVisible = true;

			// Set its Z-Order
			userSelectionForm.ZOrder.RelativeValue = 0;

			// Initialize the logo form
			teamLogoForm = new TeamLogoForm(gameServices);

			// Set its Z-Order
			teamLogoForm.IsVisible = true;
			// -1 sets the logo form apart from the selection form, which has 0.
			teamLogoForm.ZOrder.RelativeValue = -1;

			// Initialize the 3d object
			GameObjectData gameObjectData = gameServices.GameEntityFactory.LoadSceneGameObjectData("IntroComic");
			graphicalGameObject = new GraphicalGameObject(gameObjectData, gameServices.GraphicsServices.SceneManager);

			// Get the animation controller
			animationController = graphicalGameObject.ModelSceneNode.AnimationControllers[graphicalGameObject.ModelSceneNode.Animations[0].Name] as AnimationController;
			animationController.IsLooping = false;
			animationController.SpeedFactor = 1.0;

			// Get the camera bones and attach handles to these bones
			BonePose cameraPosition = null;
			BonePose cameraTarget = null;
			BonePose cameraUpVector = null;
			
			foreach (BonePose bonePose in graphicalGameObject.ModelSceneNode.BonePoses)
			{
				// Every bone follows the comic's controller, so the camera bones move with the
				// animation.
				bonePose.CurrentController = animationController;

				if (! string.IsNullOrEmpty(bonePose.Name) &&
					string.Compare(bonePose.Name, "Camera_Position", true) == 0)
				{
					cameraPosition = bonePose;
				}
				else if (! string.IsNullOrEmpty(bonePose.Name) &&
					string.Compare(bonePose.Name, "Camera_Target", true) == 0)
				{
					cameraTarget = bonePose;
				}
				else if (!string.IsNullOrEmpty(bonePose.Name) &&
					string.Compare(bonePose.Name, "Camera_Up", true) == 0)
				{
					cameraUpVector = bonePose;
				}
			}

			// A camera bone missing from the model leaves its handle with a null bone.
			this.cameraPositionHandle = new CameraHandle(cameraPosition);
			this.cameraTargetHandle = new CameraHandle(cameraTarget);
			this.cameraUpVectorHandle = new CameraHandle(cameraUpVector);

			graphicalGameObject.ModelSceneNode.AttachedObjects.Add(cameraPositionHandle);
			graphicalGameObject.ModelSceneNode.AttachedObjects.Add(cameraTargetHandle);
			graphicalGameObject.ModelSceneNode.AttachedObjects.Add(cameraUpVectorHandle);

			// Create the camera SceneNode
			camera = new CameraSceneNode(gameServices.GraphicsServices.SceneManager);

			float aspectRatio = (float)camera.Resolution.Width / (float)camera.Resolution.Height;
			// The field of view is π/20 at 16:9 and scales by 16:9 over the real ratio; at 4:3
			// that gives π/20 × 1.33 ≈ 0.21 rad.
			camera.FieldOfView = MathHelper.Pi / 20 * (originalAspectRation / aspectRatio);

			// Set camera as currentScene
			gameServices.GraphicsServices.SceneManager.PrimaryCamera = camera;

			// Configure scene environment
			gameServices.GraphicsServices.SceneManager.RenderServices.RenderParameters.AmbientLight = new Color((byte)128, (byte)128, (byte)128);

			// Create black bars
			blackBars = new BlackBars(gameServices.GraphicsServices.SceneManager);
			blackBars.DesiredAspectRatio = originalAspectRation;
		}

		/// <summary>
		/// Updates the camera position.
		/// </summary>
		/// <param name="elapsedTime">The elapsed time in seconds.</param>
		private void UpdateCamera(float elapsedTime)
		{
			camera.Position = cameraPositionHandle.Position;
			camera.Target = cameraTargetHandle.Position;
			// The up bone is read as a point, so the up vector is the direction from the camera
			// position to it, normalized.
			camera.UpVector = Vector3.Normalize(cameraUpVectorHandle.Position - cameraPositionHandle.Position);

		}

		/// <summary>
		/// Handle attached to a camera bone that tracks the bone's position.
		/// </summary>
		private class CameraHandle : IAttachable
		{
			BonePose bone;

			Vector3 position;
			Matrix combinedTransform;

			/// <summary>
			/// Initializes a new instance of the <see cref="IntroComic.CameraHandle"/> class.
			/// </summary>
			/// <param name="bone">The camera handle bone.</param>
			public CameraHandle(BonePose bone)
			{
				this.bone = bone;
			}

			/// <summary>
			/// Gets the position.
			/// </summary>
			/// <value>The position.</value>
			public Vector3 Position
			{
				get
				{
					return position;
				}
			}

			#region IAttachable Members

			BonePose IAttachable.AttachedBone
			{
				get { return bone; }
			}

			Matrix IAttachable.CombinedTransform
			{
				get
				{
					return combinedTransform;
				}
				set
				{
					combinedTransform = value;
					// The position is cached when the scene writes the transform, so Position
					// gives the bone's translation from the last update.
					position = combinedTransform.Translation;
				}
			}

			Matrix IAttachable.LocalTransform
			{
				get { return Matrix.Identity; }
			}

			public bool IsAbsolute
			{
				get { return true; }
			}

			#endregion
		}

		/// <summary>
		/// Class to make black bars on top and bottom of the screen.
		/// </summary>
		class BlackBars : UISceneNode
		{
			private float desiredAspectRatio;

			/// <summary>
			/// Initializes a new instance of the <see cref="IntroComic.BlackBars"/> class.
			/// </summary>
			/// <param name="sceneManager">The scene manager.</param>
			public BlackBars(SceneManager sceneManager)
				: base(sceneManager)
			{
				base.ZOrder = 0;
			}

			/// <summary>
			/// Gets or sets the desired aspect ratio.
			/// </summary>
			/// <value>The desired aspect ratio.</value>
			public float DesiredAspectRatio
			{
				get { return desiredAspectRatio; }
				set { desiredAspectRatio = value; }
			}

			/// <summary>
			/// Renders this instance.
			/// </summary>
			/// <param name="renderingSet">The rendering set.</param>
			public override int Render(IRenderWorkingSet renderingSet)
			{
				Color barColor = new Color((byte)0, (byte)0, (byte)0, (byte)255);
				Size resolution = SceneManager.PrimaryCamera.Resolution;

				float currentAspectRatio = ((float)resolution.Width / (float)resolution.Height);

				{
					// Calculate visible area in destMiddle
					Vector2 visibleArea = new Vector2(resolution.Width, resolution.Width / desiredAspectRatio);

					// Each bar covers half the leftover height plus one pixel; at 1280x1024 and
					// 16:9 the visible height is 720 and each bar is about 153 pixels tall.
					Vector2 barSize = new Vector2(resolution.Width + 1, (resolution.Height - visibleArea.Y) / 2.0f + 1);

					// The half-pixel offsets and the extra pixel in size keep gaps from showing
					// along the screen edges.
					Vector2 topBarPosition = new Vector2(-0.5f, -0.5f);
					Vector2 bottomBarPosition = new Vector2(-0.5f, resolution.Height - barSize.Y + 0.5f);

					Vector2 scale = new Vector2(barSize.X / EffectCache.WhiteTexture.Width, barSize.Y / EffectCache.WhiteTexture.Height);

					renderingSet.RenderServices.UIRenderer.DrawImage(EffectCache.WhiteTexture, topBarPosition, null, barColor, 0, Vector2.Zero, scale);

					renderingSet.RenderServices.UIRenderer.DrawImage(EffectCache.WhiteTexture, bottomBarPosition, null, barColor, 0, Vector2.Zero, scale);
				}

				return 0;
			}
		}
	}
}
