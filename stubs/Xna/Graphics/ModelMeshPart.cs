// Stand-in for XNA 3.1: ModelMeshPart, a range of a mesh's buffers drawn with one effect.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>One draw of a mesh: primitive count, layout and effect.</summary>
    public sealed class ModelMeshPart
    {
        /// <summary>Stand-in only: lets a test build a mesh part (offsets, base vertex, vertex count and start index are not kept).</summary>
        public ModelMeshPart(int streamOffset, int baseVertex, int numVertices, int startIndex, int primitiveCount,
            int vertexStride, VertexDeclaration vertexDeclaration, Effect effect)
        {
            PrimitiveCount = primitiveCount;
            VertexStride = vertexStride;
            VertexDeclaration = vertexDeclaration;
            Effect = effect;
        }

        public int PrimitiveCount { get; private set; }
        public int VertexStride { get; private set; }
        public VertexDeclaration VertexDeclaration { get; private set; }
        public Effect Effect { get; set; }
        public object Tag { get; set; }
    }
}
