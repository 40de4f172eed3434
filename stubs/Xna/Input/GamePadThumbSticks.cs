// Stand-in for XNA 3.1: GamePadThumbSticks, stick positions in -1..1.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadThumbSticks
    {
        /// <summary>The sticks at the given positions; default(GamePadThumbSticks) is centred.</summary>
        public GamePadThumbSticks(Vector2 leftThumbstick, Vector2 rightThumbstick)
        {
            this.Left = leftThumbstick;
            this.Right = rightThumbstick;
        }

        public Vector2 Left { get; }
        public Vector2 Right { get; }
    }
}
