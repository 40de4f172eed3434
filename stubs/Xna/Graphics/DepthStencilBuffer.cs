// Stand-in for XNA 3.1: DepthStencilBuffer, a depth buffer.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A depth buffer; only its format is kept.</summary>
    public sealed class DepthStencilBuffer : GraphicsResource
    {
        public DepthStencilBuffer(GraphicsDevice graphicsDevice, int width, int height, DepthFormat format) : base(graphicsDevice)
        {
            Format = format;
        }

        public DepthFormat Format { get; private set; }
    }
}
