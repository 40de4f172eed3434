// Stand-in for XNA 3.1: ResolveTexture2D, a texture the back buffer is resolved into.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A texture that receives the back buffer (nothing is copied in the stand-in).</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height) { }
    }
}
