// Stand-in for XNA 3.1: GamePadState, one reading of a pad.
namespace Microsoft.Xna.Framework.Input
{
    /// <summary>A state made with the constructor is connected; default(GamePadState) is a disconnected pad.</summary>
    public struct GamePadState
    {
        public GamePadState(GamePadThumbSticks thumbSticks, GamePadTriggers triggers, GamePadButtons buttons, GamePadDPad dPad)
        {
            this.ThumbSticks = thumbSticks;
            this.Triggers = triggers;
            this.Buttons = buttons;
            this.DPad = dPad;
            this.IsConnected = true;
        }

        public bool IsConnected { get; private set; }
        public GamePadButtons Buttons { get; private set; }
        public GamePadDPad DPad { get; private set; }
        public GamePadThumbSticks ThumbSticks { get; private set; }
        public GamePadTriggers Triggers { get; private set; }

        /// <summary>True when every button in the flags is pressed.</summary>
        public bool IsButtonDown(Buttons button)
        {
            Buttons down = this.Buttons.Pressed;
            if (this.DPad.Up == ButtonState.Pressed) down |= Input.Buttons.DPadUp;
            if (this.DPad.Down == ButtonState.Pressed) down |= Input.Buttons.DPadDown;
            if (this.DPad.Left == ButtonState.Pressed) down |= Input.Buttons.DPadLeft;
            if (this.DPad.Right == ButtonState.Pressed) down |= Input.Buttons.DPadRight;
            return (down & button) == button;
        }
    }
}
