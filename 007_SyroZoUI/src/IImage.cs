/*
 * Drawable image abstraction exposing its size, an effective area, a draw call with transform and
 * optional source rectangle, and per-point opacity testing.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities.Core;

using Point = Microsoft.Xna.Framework.Point;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace SyroZo.UI
{
	public interface IImage
	{
		Size Size { get; }

		Rectangle EffectiveArea { get; }

		void Draw(Vector2 position, Vector2 origin, float rotation, Vector2 scale,
			Rectangle? sourceRectangle, Color filterColor);

		bool IsOpaque(Point point);
	}
}
