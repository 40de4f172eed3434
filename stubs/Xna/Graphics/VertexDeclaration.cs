// Stand-in for XNA 3.1: VertexDeclaration, a vertex layout.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A vertex layout made of elements.</summary>
    public sealed class VertexDeclaration : GraphicsResource
    {
        private readonly VertexElement[] elements;

        public VertexDeclaration(GraphicsDevice graphicsDevice, VertexElement[] elements) : base(graphicsDevice)
        {
            this.elements = (VertexElement[])elements.Clone();
        }

        public VertexElement[] GetVertexElements() { return (VertexElement[])elements.Clone(); }

        /// <summary>Bytes per vertex in a stream: the end of its furthest element.</summary>
        public int GetVertexStrideSize(int stream)
        {
            int size = 0;
            foreach (VertexElement e in elements)
                if (e.Stream == stream)
                    size = Math.Max(size, e.Offset + SizeOf(e.VertexElementFormat));
            return size;
        }

        private static int SizeOf(VertexElementFormat format)
        {
            switch (format)
            {
                case VertexElementFormat.Vector2: return 8;
                case VertexElementFormat.Vector3: return 12;
                case VertexElementFormat.Vector4: return 16;
                default: return 4;
            }
        }
    }
}
