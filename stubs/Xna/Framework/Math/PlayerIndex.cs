// Stand-in for XNA 3.1: PlayerIndex, the controller slot (0..3).
namespace Microsoft.Xna.Framework
{
    /// <summary>One of the four controller slots.</summary>
    public enum PlayerIndex { One = 0, Two = 1, Three = 2, Four = 3 }
}
