// Stand-in for XNA 3.1: AudioListener, where 3D sound is heard from.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>The hearer's position and orientation.</summary>
    public class AudioListener
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; } = Vector3.Forward;
        public Vector3 Up { get; set; } = Vector3.Up;
    }
}
