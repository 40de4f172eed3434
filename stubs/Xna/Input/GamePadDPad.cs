// Stand-in for XNA 3.1: GamePadDPad, the directional pad.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>
    /// Keeps the four directional states passed in.
    /// </summary>
    public struct GamePadDPad
    {
        public GamePadDPad(ButtonState upValue, ButtonState downValue, ButtonState leftValue, ButtonState rightValue)
        {
            this.Up = upValue;
            this.Down = downValue;
            this.Left = leftValue;
            this.Right = rightValue;
        }

        public ButtonState Up { get; private set; }
        public ButtonState Down { get; private set; }
        public ButtonState Left { get; private set; }
        public ButtonState Right { get; private set; }
    }
}
