// Stand-in for XNA 3.1: GamePadThumbSticks, stick positions in -1..1.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadThumbSticks
    {
        /// <summary>Centred: nothing moves the sticks in the stand-in.</summary>
        public Vector2 Left { get; }
        public Vector2 Right { get; }
    }
}
