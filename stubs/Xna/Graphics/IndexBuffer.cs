// Stand-in for XNA 3.1: IndexBuffer, index data that is kept and can be read back (and its small enums).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Raw index bytes; SetData stores them (the meshes' triangles) and GetData reads them back.</summary>
    public class IndexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        public IndexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage, IndexElementSize elementSize) : base(graphicsDevice)
        {
            bytes = new byte[sizeInBytes];
            IndexElementSize = elementSize;
        }

        public IndexElementSize IndexElementSize { get; private set; }
        public int SizeInBytes { get { return bytes.Length; } }

        public void SetData<T>(T[] data) where T : struct { Write(bytes, data); }
        public void GetData<T>(T[] data) where T : struct { Read(bytes, data); }
    }

    /// <summary>Size of one index.</summary>
    public enum IndexElementSize { SixteenBits, ThirtyTwoBits }

    /// <summary>How a buffer is used.</summary>
    public enum BufferUsage { None }
}
