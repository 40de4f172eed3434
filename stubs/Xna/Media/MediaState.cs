// Stand-in for XNA 3.1: MediaState, placeholder of the Media namespace (only imported by the code).
namespace Microsoft.Xna.Framework.Media
{
    /// <summary>State of media playback (no values: the code only imports the namespace).</summary>
    public enum MediaState { }
}
