// Stand-in for XNA 3.1: GraphicsAdapter, the display adapter (one, the default), and its small enums.
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>The single display adapter of the stand-in.</summary>
    public sealed class GraphicsAdapter
    {
        private static readonly GraphicsAdapter defaultAdapter = new GraphicsAdapter();
        private static readonly ReadOnlyCollection<GraphicsAdapter> adapters = new ReadOnlyCollection<GraphicsAdapter>(new[] { defaultAdapter });

        private GraphicsAdapter() { }

        public static GraphicsAdapter DefaultAdapter { get { return defaultAdapter; } }
        public static ReadOnlyCollection<GraphicsAdapter> Adapters { get { return adapters; } }

        public GraphicsDeviceCapabilities GetCapabilities(DeviceType deviceType) { return new GraphicsDeviceCapabilities(); }
    }

    /// <summary>Kind of device.</summary>
    public enum DeviceType { Hardware }

    /// <summary>Shader model.</summary>
    public enum ShaderProfile { PS_2_0, VS_2_0 }
}
