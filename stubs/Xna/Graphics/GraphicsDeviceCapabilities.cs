// Stand-in for XNA 3.1: GraphicsDeviceCapabilities, what a device can do.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Device limits.</summary>
    public sealed class GraphicsDeviceCapabilities
    {
        internal GraphicsDeviceCapabilities() { }

        public float MaxPointSize { get { return 256f; } }
    }
}
