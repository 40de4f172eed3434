using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Plays an animation clip: keeps its time and gives each animated bone the keyframe it has
	/// reached.
	/// </summary>
	public class AnimationController : IAnimationController
	{
		AnimationInfo animationSource;
		TimeSpan elapsedTime;
		bool isLooping = true;
		double speedFactor = 1;

		/// <summary>
		/// Creates a looping controller at the start of the clip, playing at normal speed.
		/// </summary>
		public AnimationController(AnimationInfo animationSource)
		{
			if (animationSource == null)
			{
				throw new ArgumentNullException("animationSource");
			}
			this.animationSource = animationSource;
		}

		/// <summary>
		/// Raised each time the time reaches the end of the clip.
		/// </summary>
		public event EventHandler AnimationEnded;

		/// <summary>
		/// The clip played.
		/// </summary>
		public AnimationInfo AnimationSource
		{
			get { return animationSource; }
		}

		/// <summary>
		/// The length of the clip.
		/// </summary>
		public TimeSpan Duration
		{
			get { return animationSource.Duration; }
		}

		/// <summary>
		/// The length of the clip in seconds.
		/// </summary>
		public float DurationInSeconds
		{
			get { return (float)Duration.TotalSeconds; }
		}

		/// <summary>
		/// The time reached in the clip, kept between zero and Duration.
		/// </summary>
		public TimeSpan ElapsedTime
		{
			get { return elapsedTime; }
			set
			{
				if (value < TimeSpan.Zero)
				{
					value = TimeSpan.Zero;
				}
				if (value > Duration)
				{
					value = Duration;
				}
				elapsedTime = value;
			}
		}

		/// <summary>
		/// The time reached in the clip, in seconds.
		/// </summary>
		public float ElapsedTimeInSeconds
		{
			get { return (float)elapsedTime.TotalSeconds; }
			set { ElapsedTime = TimeSpan.FromSeconds(value); }
		}

		/// <summary>
		/// Whether the clip starts over after its end rather than stopping on its last pose.
		/// </summary>
		public bool IsLooping
		{
			get { return isLooping; }
			set { isLooping = value; }
		}

		/// <summary>
		/// How fast the time runs: 1 is normal speed, 0 stops it.
		/// </summary>
		public double SpeedFactor
		{
			get { return speedFactor; }
			set { speedFactor = value; }
		}

		/// <summary>
		/// Moves the time by the elapsed seconds times SpeedFactor. Reaching the end raises
		/// AnimationEnded; a looping clip then wraps around, any other stays at its end.
		/// </summary>
		public void Update(float elapsedTime)
		{
			TimeSpan time = this.elapsedTime + TimeSpan.FromSeconds(elapsedTime * speedFactor);
			bool ended = this.elapsedTime < Duration && time >= Duration;
			if (ended && isLooping && Duration > TimeSpan.Zero)
			{
				time = TimeSpan.FromTicks(time.Ticks % Duration.Ticks);
			}
			ElapsedTime = time;
			if (ended && AnimationEnded != null)
			{
				AnimationEnded(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Whether the clip has keyframes for the bone (found by name).
		/// </summary>
		public bool ContainsAnimationTrack(BonePose pose)
		{
			return pose.Name != null && animationSource.Tracks.ContainsKey(pose.Name);
		}

		/// <summary>
		/// The bone's transform at the current time. The bone must have a track.
		/// </summary>
		public Matrix GetBoneCurrentTransform(BonePose pose)
		{
			IList<Keyframe> keyframes = animationSource.Tracks[pose.Name];
			int index = 0;
			while (index < keyframes.Count - 1 && keyframes[index + 1].Time <= elapsedTime)
			{
				index++;
			}
			float amount = 0;
			if (index < keyframes.Count - 1 && elapsedTime > keyframes[index].Time)
			{
				amount = (float)((elapsedTime - keyframes[index].Time).TotalSeconds
					/ (keyframes[index + 1].Time - keyframes[index].Time).TotalSeconds);
			}
			return GetTransform(keyframes, index, amount);
		}

		/// <summary>
		/// The transform an amount (0 to 1) of the way from the keyframe at an index to the next
		/// one; here the keyframe itself.
		/// </summary>
		protected virtual Matrix GetTransform(IList<Keyframe> keyframes, int index, float amount)
		{
			return keyframes[index].Transform;
		}
	}
}
