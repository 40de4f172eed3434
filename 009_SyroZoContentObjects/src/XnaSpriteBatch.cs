using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.UI;

namespace SyroZo.ContentObjects
{
	/// <summary>
	/// Draws through a sprite batch of the graphics device.
	/// </summary>
	public class XnaSpriteBatch : ISpriteBatch
	{
		/// <summary>
		/// Wraps a sprite batch.
		/// </summary>
		public XnaSpriteBatch(SpriteBatch spriteBatch)
		{
			this.SpriteBatch = spriteBatch;
		}

		/// <summary>
		/// The wrapped sprite batch.
		/// </summary>
		public SpriteBatch SpriteBatch { get; private set; }

		/// <summary>
		/// Draws a sprite with the sprite batch.
		/// </summary>
		public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
			Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth)
		{
			SpriteBatch.Draw(texture, position, sourceRectangle, color, rotation, origin, scale, effects, layerDepth);
		}
	}
}
