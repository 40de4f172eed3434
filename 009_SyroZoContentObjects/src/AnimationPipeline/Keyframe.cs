using System;
using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The transform of one bone, relative to its parent, at one moment of an animation.
	/// </summary>
	public class Keyframe
	{
		/// <summary>
		/// Creates an empty keyframe, for XML reading.
		/// </summary>
		public Keyframe()
		{
		}

		/// <summary>
		/// Creates a keyframe.
		/// </summary>
		public Keyframe(TimeSpan time, Matrix transform)
		{
			this.Time = time;
			this.Transform = transform;
		}

		/// <summary>
		/// The time of the keyframe from the start of the animation.
		/// </summary>
		public TimeSpan Time { get; set; }

		/// <summary>
		/// The bone transform relative to the parent bone.
		/// </summary>
		public Matrix Transform { get; set; }
	}
}
