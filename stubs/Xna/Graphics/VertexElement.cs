// Stand-in for XNA 3.1: VertexElement, one field of a vertex layout (and its small enums).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Where and how one vertex field is stored.</summary>
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex) : this()
        {
            Stream = stream;
            Offset = offset;
            VertexElementFormat = elementFormat;
            VertexElementMethod = elementMethod;
            VertexElementUsage = elementUsage;
            UsageIndex = usageIndex;
        }

        public short Stream { get; set; }
        public short Offset { get; set; }
        public VertexElementFormat VertexElementFormat { get; set; }
        public VertexElementMethod VertexElementMethod { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
        public byte UsageIndex { get; set; }
    }

    /// <summary>Data type of a vertex field.</summary>
    public enum VertexElementFormat { Single, Vector2, Vector3, Vector4, Color, Byte4 }

    /// <summary>Tessellation method of a vertex field.</summary>
    public enum VertexElementMethod { Default }

    /// <summary>Meaning of a vertex field.</summary>
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, TextureCoordinate, Color }
}
