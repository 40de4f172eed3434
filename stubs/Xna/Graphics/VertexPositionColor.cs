// Stand-in for XNA 3.1: VertexPositionColor, a vertex with position and color.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A vertex with a position and a color (16 bytes).</summary>
    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;

        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
        };

        public static int SizeInBytes { get { return 16; } }
    }
}
