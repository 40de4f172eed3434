// Stand-in for XNA 3.1: GamePadTriggers, trigger pulls in 0..1.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadTriggers
    {
        /// <summary>Released: nothing pulls the triggers in the stand-in.</summary>
        public float Left { get; }
        public float Right { get; }
    }
}
