// Stand-in for XNA 3.1: SpriteBatch, 2D drawing (draw calls do nothing), and its small enums.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Draws sprites; nothing is drawn in the stand-in.</summary>
    public class SpriteBatch : GraphicsResource
    {
        public SpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }

        public void Begin(SpriteBlendMode blendMode) { }
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode) { }
        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color) { }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation,
            Vector2 origin, Vector2 scale, SpriteEffects effects, float layerDepth) { }
        public void End() { }
    }

    /// <summary>How sprites are blended.</summary>
    public enum SpriteBlendMode { None, AlphaBlend }

    /// <summary>When and in what order sprites are drawn.</summary>
    public enum SpriteSortMode { Immediate }

    /// <summary>Whether device states are saved around a sprite batch.</summary>
    public enum SaveStateMode { None }

    /// <summary>Sprite mirroring.</summary>
    public enum SpriteEffects { None }
}
