// Stand-in for XNA 3.1: Texture2D, a 2D texture (its size only).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A 2D texture of a size.</summary>
    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
