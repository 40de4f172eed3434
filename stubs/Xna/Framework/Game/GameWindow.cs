// Stand-in for XNA 3.1: GameWindow; no window is opened, the settings are only kept.
namespace Microsoft.Xna.Framework
{
    public class GameWindow
    {
        internal GameWindow()
        {
            this.Title = string.Empty;
        }

        public string Title { get; set; }
        public bool AllowUserResizing { get; set; }
    }
}
