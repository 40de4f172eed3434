// Stand-in for XNA 3.1: VertexElement, one field of a vertex layout (and its small enums).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Where one vertex field is stored and what it means (stream, format, method and usage index are not kept).</summary>
    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat elementFormat, VertexElementMethod elementMethod,
            VertexElementUsage elementUsage, byte usageIndex) : this()
        {
            Offset = offset;
            VertexElementUsage = elementUsage;
        }

        public short Offset { get; set; }
        public VertexElementUsage VertexElementUsage { get; set; }
    }

    /// <summary>Data type of a vertex field.</summary>
    public enum VertexElementFormat { Single, Vector2, Vector3, Color, Byte4 }

    /// <summary>Tessellation method of a vertex field.</summary>
    public enum VertexElementMethod { Default }

    /// <summary>Meaning of a vertex field.</summary>
    public enum VertexElementUsage { Position, BlendWeight, BlendIndices, Normal, TextureCoordinate, Color }
}
