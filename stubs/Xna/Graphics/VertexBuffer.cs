// Stand-in for XNA 3.1: VertexBuffer, vertex data that is kept and can be read back.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Raw vertex bytes; SetData stores them and GetData reads them back.</summary>
    public class VertexBuffer : GraphicsResource
    {
        private readonly byte[] bytes;

        public VertexBuffer(GraphicsDevice graphicsDevice, int sizeInBytes, BufferUsage usage) : base(graphicsDevice)
        {
            bytes = new byte[sizeInBytes];
        }

        public int SizeInBytes { get { return bytes.Length; } }

        public void SetData<T>(T[] data) where T : struct { Write(bytes, data); }
        public void GetData<T>(T[] data) where T : struct { Read(bytes, data); }
    }
}
