/*
 * Font abstraction that measures text and draws it into an area with layout options.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;

namespace SyroZo.UI
{
	public interface IGraphicalFont
	{
		void Draw(string text, RectangleF drawingArea, Vector2 scale, Color color, TextLayoutInfo layoutInfo, ISpriteBatch spriteBatch);
		Size MeasureText(string text);
	}
}
