// Stand-in for XNA 3.1: VertexStream, one vertex input of the device.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A vertex input: the buffer, offset and stride last set.</summary>
    public sealed class VertexStream
    {
        internal VertexStream() { }

        public VertexBuffer VertexBuffer { get; private set; }
        public int OffsetInBytes { get; private set; }
        public int VertexStride { get; private set; }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride)
        {
            VertexBuffer = vb;
            OffsetInBytes = offsetInBytes;
            VertexStride = vertexStride;
        }
    }
}
