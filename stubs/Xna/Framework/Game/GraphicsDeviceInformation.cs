// Stand-in for XNA 3.1: GraphicsDeviceInformation, the settings a device is made with.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    public class GraphicsDeviceInformation
    {
        public GraphicsAdapter Adapter { get; set; }
    }
}
