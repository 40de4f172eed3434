// Stand-in for XNA 3.1: TextureCollection, the device's texture samplers.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>The textures bound to the 16 samplers.</summary>
    public sealed class TextureCollection
    {
        private readonly Texture[] textures = new Texture[16];

        internal TextureCollection() { }

        public Texture this[int index] { get { return textures[index]; } set { textures[index] = value; } }
    }
}
