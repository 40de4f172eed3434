// Stand-in for XNA 3.1: Texture, the base of textures.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A texture resource.</summary>
    public abstract class Texture : GraphicsResource
    {
        internal Texture(GraphicsDevice graphicsDevice) : base(graphicsDevice) { }
    }
}
