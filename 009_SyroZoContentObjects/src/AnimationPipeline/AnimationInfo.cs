using System;
using System.Collections.Generic;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// A named animation clip: its duration and, per bone name, the keyframes of that bone.
	/// </summary>
	public class AnimationInfo
	{
		/// <summary>
		/// Creates a clip; each keyframe list must be in time order.
		/// </summary>
		public AnimationInfo(string name, TimeSpan duration, IDictionary<string, IList<Keyframe>> tracks)
		{
			this.Name = name;
			this.Duration = duration;
			this.Tracks = tracks;
		}

		/// <summary>
		/// The name of the clip.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The length of the clip.
		/// </summary>
		public TimeSpan Duration { get; private set; }

		/// <summary>
		/// The keyframes of each animated bone, by bone name, in time order.
		/// </summary>
		public IDictionary<string, IList<Keyframe>> Tracks { get; private set; }
	}
}
