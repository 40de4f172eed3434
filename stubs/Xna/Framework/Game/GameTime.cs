// Stand-in for XNA 3.1: GameTime, the time values of one frame.
using System;

namespace Microsoft.Xna.Framework
{
    public class GameTime
    {
        internal GameTime(TimeSpan elapsedGameTime)
        {
            this.ElapsedGameTime = elapsedGameTime;
        }

        /// <summary>Game time advanced by this frame.</summary>
        public TimeSpan ElapsedGameTime { get; private set; }
    }
}
