using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.ContentObjects
{
	/// <summary>
	/// The art of content read from plain data, which carries none: a blank texture, as the
	/// content manager gives for missing art.
	/// </summary>
	internal static class BlankTexture
	{
		/// <summary>
		/// A blank texture just large enough to hold the rectangles.
		/// </summary>
		public static Texture2D Covering(IEnumerable<Rectangle> rectangles)
		{
			int width = 1;
			int height = 1;
			foreach (Rectangle rectangle in rectangles)
			{
				width = Math.Max(width, rectangle.Right);
				height = Math.Max(height, rectangle.Bottom);
			}
			return new Texture2D(null, width, height);
		}
	}
}
