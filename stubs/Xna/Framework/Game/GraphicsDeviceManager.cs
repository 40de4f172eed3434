// Stand-in for XNA 3.1: GraphicsDeviceManager; makes a stand-in GraphicsDevice, opens no window.
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>Registers itself as the game's IGraphicsDeviceService; the device is made when the game starts or first asked for.</summary>
    public class GraphicsDeviceManager : IGraphicsDeviceService
    {
        GraphicsDevice device;

        public GraphicsDeviceManager(Game game)
        {
            game.Services.AddService(typeof(IGraphicsDeviceService), this);
        }

        public GraphicsDevice GraphicsDevice
        {
            get
            {
                this.CreateDevice();
                return this.device;
            }
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool SynchronizeWithVerticalRetrace { get; set; }
        public ShaderProfile MinimumPixelShaderProfile { get; set; }
        public ShaderProfile MinimumVertexShaderProfile { get; set; }

        /// <summary>Makes the device if there is none yet; the settings have nothing else to change.</summary>
        public void ApplyChanges()
        {
            this.CreateDevice();
        }

        /// <summary>Called before the device is made; the settings chosen are not used.</summary>
        protected virtual void OnPreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs args)
        {
        }

        internal void CreateDevice()
        {
            if (this.device != null)
                return;
            this.OnPreparingDeviceSettings(this, new PreparingDeviceSettingsEventArgs(new GraphicsDeviceInformation()));
            this.device = new GraphicsDevice();
        }
    }
}
