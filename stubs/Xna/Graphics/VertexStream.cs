// Stand-in for XNA 3.1: VertexStream, one vertex input of the device.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A vertex input; the source set is not kept.</summary>
    public sealed class VertexStream
    {
        internal VertexStream() { }

        public void SetSource(VertexBuffer vb, int offsetInBytes, int vertexStride) { }
    }
}
