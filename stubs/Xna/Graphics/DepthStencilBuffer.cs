// Stand-in for XNA 3.1: DepthStencilBuffer, a depth buffer.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A depth buffer of a size and format.</summary>
    public sealed class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format) : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            Format = format;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public DepthFormat Format { get; private set; }
    }
}
