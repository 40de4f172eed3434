using SyroZo.Audio;

using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Services
{
	/// <summary>
	/// Manages positioning of 3D sounds, emulating the behaviour of an emitter.
	/// </summary>
	public class SimpleAudioEmitter : IAudioEmitter
	{
		/// <summary>
		/// Only the position changes; the emitter has a fixed orientation and no velocity, so it
		/// gives no Doppler shift.
		/// </summary>
		private Vector3 position;

		#region IAudioEmitter Members

		/// <summary>
		/// Gets the forward direction of the audio emitter.
		/// </summary>
		/// <value>The forward.</value>
		public Vector3 Forward
		{
			// Forward and Up are the constant world axes, so this emitter never rotates.
			get { return Vector3.Forward; }
		}

		/// <summary>
		/// Gets or sets the position of the audio emitter.
		/// </summary>
		/// <value>The position.</value>
		public Vector3 Position
		{
			get { return position; }
			set { position = value; }
		}

		/// <summary>
		/// Gets the up direction of the audio emitter.
		/// </summary>
		/// <value>The up.</value>
		public Vector3 Up
		{
			get { return Vector3.Up; }
		}

		/// <summary>
		/// Gets the velocity of the audio emitter.
		/// </summary>
		/// <value>The velocity.</value>
		public Vector3 Velocity
		{
			get { return Vector3.Zero; }
		}

		#endregion
	}
}
