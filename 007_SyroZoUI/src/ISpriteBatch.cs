using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.UI
{
	/// <summary>
	/// The sprite batch that fonts and images draw through; the UI only passes it on to them.
	/// </summary>
	public interface ISpriteBatch
	{
		/// <summary>
		/// Draws a sprite: the source rectangle of the texture (all of it if null) at the position,
		/// tinted, rotated and scaled about the origin.
		/// </summary>
		void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
			Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth);
	}
}
