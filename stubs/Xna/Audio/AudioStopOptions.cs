// Stand-in for XNA 3.1: AudioStopOptions, how a sound stops.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>Stop as the sound designer set it (may fade), or at once.</summary>
    public enum AudioStopOptions { AsAuthored, Immediate }
}
