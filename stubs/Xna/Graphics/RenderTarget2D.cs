// Stand-in for XNA 3.1: RenderTarget2D, a 2D render target.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A 2D render target; GetTexture returns one texture of its size.</summary>
    public sealed class RenderTarget2D : RenderTarget
    {
        private Texture2D texture;

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format,
            MultiSampleType multiSampleType, int multiSampleQuality)
            : base(graphicsDevice, width, height) { }

        public Texture2D GetTexture()
        {
            if (texture == null)
                texture = new Texture2D(GraphicsDevice, Width, Height);
            return texture;
        }
    }
}
