// Stand-in for XNA 3.1: PresentationParameters, the back buffer description (and its small enums).
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Back buffer size and format; 1280x720 by default.</summary>
    public class PresentationParameters
    {
        public int BackBufferWidth { get; set; } = 1280;
        public int BackBufferHeight { get; set; } = 720;
        public SurfaceFormat BackBufferFormat { get; set; } = SurfaceFormat.Color;
        public MultiSampleType MultiSampleType { get; set; } = MultiSampleType.None;
        public int MultiSampleQuality { get; set; }
    }

    /// <summary>Pixel format of a surface.</summary>
    public enum SurfaceFormat { Color, Single }

    /// <summary>Multisampling of a surface.</summary>
    public enum MultiSampleType { None }

    /// <summary>Format of a depth buffer.</summary>
    public enum DepthFormat { Depth24Stencil8 }
}
