using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// A named animation clip: its duration and, per bone name, the keyframes of that bone.
	/// </summary>
	public class AnimationInfo
	{
		/// <summary>
		/// Creates an empty clip, for XML reading.
		/// </summary>
		public AnimationInfo()
		{
			this.Tracks = new Dictionary<string, IList<Keyframe>>();
		}

		/// <summary>
		/// The name of the clip.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The length of the clip.
		/// </summary>
		public TimeSpan Duration { get; set; }

		/// <summary>
		/// The keyframes of each animated bone, by bone name, in time order.
		/// </summary>
		[XmlIgnore]
		public IDictionary<string, IList<Keyframe>> Tracks { get; private set; }

		/// <summary>
		/// The tracks as XML stores them, one per bone; setting it replaces Tracks.
		/// </summary>
		[XmlArray("Tracks")]
		[XmlArrayItem("Track")]
		public AnimationTrack[] TrackList
		{
			get { return this.Tracks.Select(track => new AnimationTrack { Bone = track.Key, Keyframes = track.Value.ToArray() }).ToArray(); }
			set { this.Tracks = value.ToDictionary(track => track.Bone, track => (IList<Keyframe>)track.Keyframes); }
		}
	}
}
