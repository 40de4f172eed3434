/*
 * Graphics device manager that creates the device on the second graphics adapter whenever more
 * than one is present, and otherwise keeps the base class choice.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FreedomQuest.Episode101
{
    class CustomGraphicsDeviceManager : GraphicsDeviceManager
    {
        public CustomGraphicsDeviceManager(Game game) : base(game)
        {
            
        }

        protected override void OnPreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs args)
        {
            if (GraphicsAdapter.Adapters.Count > 1)
            {
                args.GraphicsDeviceInformation.Adapter = GraphicsAdapter.Adapters[1];
            }

            base.OnPreparingDeviceSettings(sender, args);
        }
    }
}
