// Stand-in for XNA 3.1: RenderState, the device's fixed-function states (and their small enums).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Render states: values are kept and have no other effect.</summary>
    public sealed class RenderState
    {
        internal RenderState() { }

        public bool AlphaBlendEnable { get; set; }
        public bool AlphaTestEnable { get; set; }
        public CompareFunction AlphaFunction { get; set; }
        public int ReferenceAlpha { get; set; }
        public Blend SourceBlend { get; set; }
        public Blend DestinationBlend { get; set; }
        public BlendFunction BlendFunction { get; set; }
        public CullMode CullMode { get; set; }
        public bool DepthBufferEnable { get; set; }
        public bool DepthBufferWriteEnable { get; set; }
        public bool PointSpriteEnable { get; set; }
        public float PointSizeMin { get; set; }
        public float PointSizeMax { get; set; }
        public bool ScissorTestEnable { get; set; }
    }

    /// <summary>Blend factor.</summary>
    public enum Blend { One, SourceAlpha, InverseSourceAlpha }

    /// <summary>How source and destination are combined.</summary>
    public enum BlendFunction { Add, ReverseSubtract }

    /// <summary>Comparison used by tests.</summary>
    public enum CompareFunction { Greater }

    /// <summary>Which faces are culled.</summary>
    public enum CullMode { None, CullClockwiseFace, CullCounterClockwiseFace }
}
