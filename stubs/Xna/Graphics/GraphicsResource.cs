// Stand-in for XNA 3.1: GraphicsResource, the base of device resources.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A resource owned by a device. Dispose only marks it disposed.</summary>
    public abstract class GraphicsResource : IDisposable
    {
        private readonly GraphicsDevice graphicsDevice;

        internal GraphicsResource(GraphicsDevice graphicsDevice) { this.graphicsDevice = graphicsDevice; }

        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }
        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }

        /// <summary>Stores the bytes of <paramref name="data"/> at the start of <paramref name="target"/>.</summary>
        internal static void Write<T>(byte[] target, T[] data) where T : struct
        {
            MemoryMarshal.AsBytes(data.AsSpan()).CopyTo(target);
        }

        /// <summary>Fills <paramref name="data"/> from the start of <paramref name="source"/>.</summary>
        internal static void Read<T>(byte[] source, T[] data) where T : struct
        {
            Span<byte> target = MemoryMarshal.AsBytes(data.AsSpan());
            source.AsSpan(0, Math.Min(source.Length, target.Length)).CopyTo(target);
        }
    }
}
