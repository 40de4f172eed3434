// Stand-in for XNA 3.1: AudioEmitter, where a 3D sound comes from.
namespace Microsoft.Xna.Framework.Audio
{
    /// <summary>The source's position, orientation and velocity.</summary>
    public class AudioEmitter
    {
        public Vector3 Position { get; set; }
        public Vector3 Forward { get; set; } = Vector3.Forward;
        public Vector3 Up { get; set; } = Vector3.Up;
        public Vector3 Velocity { get; set; }
    }
}
