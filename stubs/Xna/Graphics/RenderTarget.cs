// Stand-in for XNA 3.1: RenderTarget, the base of render targets.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A surface that can be drawn into.</summary>
    public abstract class RenderTarget : GraphicsResource
    {
        internal RenderTarget(GraphicsDevice graphicsDevice, int width, int height) : base(graphicsDevice)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }
}
