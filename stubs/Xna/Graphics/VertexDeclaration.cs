// Stand-in for XNA 3.1: VertexDeclaration, a vertex layout.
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
    }
}
