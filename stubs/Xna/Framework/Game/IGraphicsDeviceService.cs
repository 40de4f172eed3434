// Stand-in for XNA 3.1: IGraphicsDeviceService, how content finds the graphics device.
namespace Microsoft.Xna.Framework.Graphics
{
    public interface IGraphicsDeviceService
    {
        GraphicsDevice GraphicsDevice { get; }
    }
}
