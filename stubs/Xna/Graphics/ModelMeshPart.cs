// Stand-in for XNA 3.1: ModelMeshPart, a range of a mesh's buffers drawn with one effect.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>One draw of a mesh: vertex and index ranges, layout and effect.</summary>
    public sealed class ModelMeshPart
    {
        /// <summary>Stand-in only: lets a test or BlankArt build a mesh part.</summary>
        public ModelMeshPart(int streamOffset, int baseVertex, int numVertices, int startIndex, int primitiveCount,
            int vertexStride, VertexDeclaration vertexDeclaration, Effect effect)
        {
            StreamOffset = streamOffset;
            BaseVertex = baseVertex;
            NumVertices = numVertices;
            StartIndex = startIndex;
            PrimitiveCount = primitiveCount;
            VertexStride = vertexStride;
            VertexDeclaration = vertexDeclaration;
            Effect = effect;
        }

        public int StreamOffset { get; private set; }
        public int BaseVertex { get; private set; }
        public int NumVertices { get; private set; }
        public int StartIndex { get; private set; }
        public int PrimitiveCount { get; private set; }
        public int VertexStride { get; private set; }
        public VertexDeclaration VertexDeclaration { get; private set; }
        public Effect Effect { get; set; }
        public object Tag { get; set; }
    }
}
