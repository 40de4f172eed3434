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
		/// The time of the keyframe from the start of the animation.
		/// </summary>
		public TimeSpan Time { get; set; }

		/// <summary>
		/// The bone transform relative to the parent bone.
		/// </summary>
		public Matrix Transform { get; set; }
	}
}
