// Stand-in for XNA 3.1: VertexStreamCollection, the device's vertex inputs.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>The 16 vertex inputs of the device.</summary>
    public sealed class VertexStreamCollection
    {
        private readonly VertexStream[] streams = new VertexStream[16];

        internal VertexStreamCollection()
        {
            for (int i = 0; i < streams.Length; i++)
                streams[i] = new VertexStream();
        }

        public VertexStream this[int index] { get { return streams[index]; } }
    }
}
