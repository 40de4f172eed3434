#region Using
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace SyroZo.Audio
{
    /// <summary>
    /// Some entity (game character or something) is an audio emitter
    /// such that some mechanisms detects where its position is,
    /// what direction it's facing, the direction it's taken up, and
    /// how fast it's moving in 3 directions.
    /// </summary>
    public interface IAudioEmitter
    {
        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position, in meters.
        /// </value>
        Vector3 Position { get; }

        /// <summary>
        /// Gets the forward.
        /// </summary>
        /// <value>
        /// Direction the entity is facing, in vector.
        /// </value>
        Vector3 Forward { get; }

        /// <summary>
        /// Gets the up.
        /// </summary>
        /// <value>
        /// Direction the entity is taking up towards, in vector.
        /// </value>
        Vector3 Up { get; }

        /// <summary>
        /// Gets the velocity.
        /// </summary>
        /// <value>
        /// The velocity, in meter per second.
        /// </value>
        Vector3 Velocity { get; }
    }
}
