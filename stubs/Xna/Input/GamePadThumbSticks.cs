// Stand-in for XNA 3.1: GamePadThumbSticks, stick positions in -1..1.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadThumbSticks
    {
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            this.Left = leftThumbstick;
            this.Right = rightThumbstick;
        }

        public Vector2 Left { get; private set; }
        public Vector2 Right { get; private set; }
    }
}
