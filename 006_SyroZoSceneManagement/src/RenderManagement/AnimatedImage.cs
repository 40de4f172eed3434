/*
 * Plays a sprite animation as an IImage. Update turns the accumulated time into a frame index and
 * caches that frame's glyph and cropping rectangles, and Draw renders the cached glyph through the
 * UI renderer. Playback has three phases: an invisible lead-in, then a pause that shows frame 0,
 * then frames advancing at FrameRate.
 */
using System;
using SyroZo.ContentObjects.AnimatedSpritePipeline;
using SyroZo.UI;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderManagement
{
	public class AnimatedImage : IImage
	{
		RenderServices renderServices;
		AnimatedSpriteData data;
		int currentFrame;
		Rectangle glyph;
		Rectangle cropping;
		/// <summary>
		/// Seconds since the start, kept within 0..Duration by both Update and the ElapsedTime
		/// setter.
		/// </summary>
		double elapsedTime;

		public AnimatedImage(RenderServices renderServices, AnimatedSpriteData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			this.data = data;
			this.renderServices = renderServices;
		}

		public void Update(float elapsedTime)
		{
			this.elapsedTime += elapsedTime;
			if (this.elapsedTime > Duration)
			{
				this.elapsedTime = Duration;
			}

			double timePassedFromPlayback = this.elapsedTime;
			timePassedFromPlayback -= data.TransparentTimeBeforePlayback;
			timePassedFromPlayback -= data.PauseTimeBeforePlayback;
			if (timePassedFromPlayback < 0)
			{
				timePassedFromPlayback = 0;
			}
			// Example: FrameRate 10, transparent lead-in 0.5 and pause 0.2 with elapsedTime 1.0
			// leaves 0.3 s of playback, which gives frame 3. The clamp below keeps the final
			// moment on the last frame.
			currentFrame = (int)Math.Round(timePassedFromPlayback * data.FrameRate);
			if (currentFrame > data.Cropping.Count - 1)
			{
				currentFrame = data.Cropping.Count - 1;
			}
				
			glyph = data.Glyphs[currentFrame];
			cropping = data.Cropping[currentFrame];
		}

		public double ElapsedTime
		{
			get
			{
				return elapsedTime;
			}
			set
			{
				if (value < 0)
				{
					value = 0;
				}
				if (value > Duration)
				{
					value = Duration;
				}
				elapsedTime = value;
			}
		}

		public double Duration
		{
			get
			{
				// The two lead-in times plus one frame interval per glyph. For example, 8 glyphs
				// at 10 fps with leads of 0.5 and 0.2 gives 1.5 s.
				return data.TransparentTimeBeforePlayback + data.PauseTimeBeforePlayback + data.Glyphs.Count * (1.0 / data.FrameRate);
			}
		}

		#region IImage Members

		public Size Size
		{
			get { return new Size(data.Cropping[currentFrame].Width, data.Cropping[currentFrame].Height); }
		}

		public Microsoft.Xna.Framework.Rectangle EffectiveArea
		{
			get { throw new NotSupportedException(); }
		}

		public void Draw(Vector2 position, Vector2 origin, float rotation, Vector2 scale, Rectangle? sourceRectangle, Color filterColor)
		{
			// Nothing is drawn during the transparent lead-in. Glyph and cropping hold default
			// rectangles until Update first runs.
			if (elapsedTime <= data.TransparentTimeBeforePlayback)
			{
				return;
			}
			// The cropping offset is scaled along with the sprite, so trimmed frames stay aligned
			// at any scale.
			Vector2 drawingPoint = position + new Vector2(cropping.X, cropping.Y) * scale;
			renderServices.UIRenderer.DrawImage(data.Texture, drawingPoint, glyph, filterColor, rotation, origin, scale);
		}

		public bool IsOpaque(Point point)
		{
			throw new NotSupportedException();
		}

		#endregion
	}
}
