// Stand-in for XNA 3.1: GraphicsDevice, the renderer. Draw calls do nothing; states are kept.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>A renderer with no window: it keeps its states and resources and draws nothing.</summary>
    public class GraphicsDevice
    {
        private GammaRamp gammaRamp = new GammaRamp();
        private RenderTarget2D renderTarget;

        /// <summary>Stand-in only: made by GraphicsDeviceManager (and BlankArt when there is no device).</summary>
        internal GraphicsDevice()
        {
            PresentationParameters = new PresentationParameters();
            RenderState = new RenderState();
            Textures = new TextureCollection();
            Vertices = new VertexStreamCollection();
            DepthStencilBuffer = new DepthStencilBuffer(this, PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight, DepthFormat.Depth24Stencil8);
        }

        public PresentationParameters PresentationParameters { get; private set; }
        public RenderState RenderState { get; private set; }
        public TextureCollection Textures { get; private set; }
        public VertexStreamCollection Vertices { get; private set; }
        public IndexBuffer Indices { get; set; }
        public VertexDeclaration VertexDeclaration { get; set; }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }
        public GraphicsDeviceStatus GraphicsDeviceStatus { get { return GraphicsDeviceStatus.Normal; } }
        /// <summary>Always false: nothing disposes the device.</summary>
        public bool IsDisposed { get { return false; } }

        /// <summary>The whole of render target 0, or of the back buffer when none is set.</summary>
        public Viewport Viewport
        {
            get
            {
                return renderTarget != null
                    ? new Viewport(0, 0, renderTarget.Width, renderTarget.Height)
                    : new Viewport(0, 0, PresentationParameters.BackBufferWidth, PresentationParameters.BackBufferHeight);
            }
        }

        /// <summary>Never raised: the stand-in device is not lost or reset.</summary>
        public event EventHandler DeviceLost;
        public event EventHandler DeviceReset;

        public void Clear(Color color) { }
        public void Clear(ClearOptions options, Color color, float depth, int stencil) { }

        /// <summary>Sets a render target; null restores the back buffer.</summary>
        public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
        {
            if (renderTargetIndex == 0)
                this.renderTarget = renderTarget;
        }

        public void ResolveBackBuffer(ResolveTexture2D resolveTarget) { }
        public void DrawIndexedPrimitives(PrimitiveType primitiveType, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int primitiveCount) { }
        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int primitiveCount) where T : struct { }
        public void DrawUserIndexedPrimitives<T>(PrimitiveType primitiveType, T[] vertexData, int vertexOffset, int numVertices, short[] indexData, int indexOffset, int primitiveCount) where T : struct { }

        /// <summary>A copy of the current gamma ramp.</summary>
        public GammaRamp GetGammaRamp() { return gammaRamp.Clone(); }
        public void SetGammaRamp(bool calibrate, GammaRamp ramp) { gammaRamp = ramp.Clone(); }
    }

    /// <summary>What GraphicsDevice.Clear clears.</summary>
    [Flags]
    public enum ClearOptions { Target = 1, DepthBuffer = 2 }

    /// <summary>How vertices form primitives.</summary>
    public enum PrimitiveType { PointList = 1, LineList = 2, TriangleList = 4, TriangleStrip = 5 }

    /// <summary>Whether the device can draw.</summary>
    public enum GraphicsDeviceStatus { Normal }
}
