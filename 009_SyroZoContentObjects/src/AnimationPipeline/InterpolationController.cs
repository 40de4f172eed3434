using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Plays an animation clip, moving bones smoothly between keyframes.
	/// </summary>
	public class InterpolationController : AnimationController
	{
		InterpolationMethod interpolationMethod;

		/// <summary>
		/// Creates a controller that interpolates with the given method.
		/// </summary>
		public InterpolationController(AnimationInfo animationSource, InterpolationMethod interpolationMethod)
			: base(animationSource)
		{
			this.interpolationMethod = interpolationMethod;
		}

		/// <summary>
		/// The transform between the keyframe at an index and the next one, by the method.
		/// </summary>
		protected override Matrix GetTransform(IList<Keyframe> keyframes, int index, float amount)
		{
			if (interpolationMethod == InterpolationMethod.FromAnimation || index == keyframes.Count - 1)
			{
				return base.GetTransform(keyframes, index, amount);
			}
			Matrix from = keyframes[index].Transform;
			Matrix to = keyframes[index + 1].Transform;
			switch (interpolationMethod)
			{
				case InterpolationMethod.Linear:
					return TransformBlender.Blend(from, to, amount);
				case InterpolationMethod.Smooth:
					return TransformBlender.Blend(from, to, MathHelper.SmoothStep(0, 1, amount));
				default:
					return TransformBlender.CatmullRom(keyframes[Math.Max(index - 1, 0)].Transform, from, to,
						keyframes[Math.Min(index + 2, keyframes.Count - 1)].Transform, amount);
			}
		}
	}
}
