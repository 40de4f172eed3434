// Stand-in for XNA 3.1: GamePadButtons, the face, shoulder and stick buttons of a pad.
namespace Microsoft.Xna.Framework.Input
{
    public struct GamePadButtons
    {
        /// <summary>The pressed buttons as flags.</summary>
        internal readonly Buttons Pressed;

        /// <summary>The given buttons are pressed (DPad flags are ignored here; see GamePadDPad).</summary>
        public GamePadButtons(Buttons buttons)
        {
            this.Pressed = buttons & ~(Buttons.DPadUp | Buttons.DPadDown | Buttons.DPadLeft | Buttons.DPadRight);
        }

        public ButtonState A { get { return this.Get(Buttons.A); } }
        public ButtonState B { get { return this.Get(Buttons.B); } }
        public ButtonState X { get { return this.Get(Buttons.X); } }
        public ButtonState Y { get { return this.Get(Buttons.Y); } }
        public ButtonState Back { get { return this.Get(Buttons.Back); } }
        public ButtonState Start { get { return this.Get(Buttons.Start); } }
        public ButtonState LeftShoulder { get { return this.Get(Buttons.LeftShoulder); } }
        public ButtonState RightShoulder { get { return this.Get(Buttons.RightShoulder); } }
        public ButtonState LeftStick { get { return this.Get(Buttons.LeftStick); } }
        public ButtonState RightStick { get { return this.Get(Buttons.RightStick); } }

        ButtonState Get(Buttons button)
        {
            return (this.Pressed & button) != 0 ? ButtonState.Pressed : ButtonState.Released;
        }
    }
}
