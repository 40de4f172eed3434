// Stand-in for XNA 3.1: GamePadTriggers, trigger pulls in 0..1.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadTriggers
    {
        /// <summary>The triggers pulled this far; default(GamePadTriggers) is released.</summary>
        public GamePadTriggers(float leftTrigger, float rightTrigger)
        {
            this.Left = leftTrigger;
            this.Right = rightTrigger;
        }

        public float Left { get; }
        public float Right { get; }
    }
}
