// Stand-in for XNA 3.1: Texture2D, a 2D texture that keeps its pixel data.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A 2D texture of 4-byte pixels; SetData/GetData keep and return the data.</summary>
    public class Texture2D : Texture
    {
        private readonly byte[] pixels;

        public Texture2D(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            pixels = new byte[width * height * 4];
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void SetData<T>(T[] data) where T : struct { Write(pixels, data); }
        public void GetData<T>(T[] data) where T : struct { Read(pixels, data); }
    }
}
