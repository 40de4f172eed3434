// Stand-in for XNA 3.1: GamePad; reports the state last set with SetState (stand-in only).
namespace Microsoft.Xna.Framework.Input
{
    public static class GamePad
    {
        static readonly GamePadState[] states = new GamePadState[4];

        static GamePad()
        {
            for (int i = 0; i < states.Length; i++)
                states[i] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad());
        }

        /// <summary>The state last set for the pad; by default connected with nothing pressed.</summary>
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return states[(int)playerIndex];
        }

        /// <summary>Stand-in only: sets what GetState reports for the pad (default(GamePadState) = disconnected).</summary>
        public static void SetState(PlayerIndex playerIndex, GamePadState state)
        {
            states[(int)playerIndex] = state;
        }
    }
}
