using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Mixes several controllers by weight and fades between them.
	/// </summary>
	public class MultiBlendController : IAnimationController, IMultiBlendController
	{
		Dictionary<IAnimationController, float> weights = new Dictionary<IAnimationController, float>();
		List<IAnimationController> controllers = new List<IAnimationController>();

		/// <summary>
		/// The weight of each controller; controllers may be added here at weight zero.
		/// </summary>
		public IDictionary<IAnimationController, float> ControllerWeightDictionary
		{
			get { return weights; }
		}

		/// <summary>
		/// The controllers, in the order they were added.
		/// </summary>
		public IList<IAnimationController> Controllers
		{
			get
			{
				if (controllers.Count != weights.Count)
				{
					controllers = new List<IAnimationController>(weights.Keys);
				}
				return controllers;
			}
		}

		/// <summary>
		/// The weight of a controller, zero if it is not mixed.
		/// </summary>
		public float this[IAnimationController controller]
		{
			get
			{
				float weight;
				weights.TryGetValue(controller, out weight);
				return weight;
			}
		}

		/// <summary>
		/// Fades toward the controller (added if new): over the duration its weight rises to one
		/// and the others fall to zero; this call moves them by the elapsed share of it. A zero
		/// duration switches at once.
		/// </summary>
		public void BlendTo(IAnimationController controller, float duration, float elapsedTime)
		{
			if (!weights.ContainsKey(controller))
			{
				weights.Add(controller, 0);
			}
			float step = duration > 0 ? elapsedTime / duration : 1;
			foreach (IAnimationController item in Controllers)
			{
				weights[item] = item == controller ? Math.Min(1, weights[item] + step) : Math.Max(0, weights[item] - step);
			}
		}

		/// <summary>
		/// Whether a weighted controller animates the bone.
		/// </summary>
		public bool ContainsAnimationTrack(BonePose pose)
		{
			foreach (IAnimationController controller in Controllers)
			{
				if (weights[controller] > 0 && controller.ContainsAnimationTrack(pose))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The weighted mix of the transforms of the controllers that animate the bone; its rest
		/// pose if none does.
		/// </summary>
		public Matrix GetBoneCurrentTransform(BonePose pose)
		{
			Matrix result = pose.DefaultTransform;
			float totalWeight = 0;
			foreach (IAnimationController controller in Controllers)
			{
				float weight = weights[controller];
				if (weight <= 0 || !controller.ContainsAnimationTrack(pose))
				{
					continue;
				}
				totalWeight += weight;
				Matrix transform = controller.GetBoneCurrentTransform(pose);
				result = totalWeight == weight ? transform : TransformBlender.Blend(result, transform, weight / totalWeight);
			}
			return result;
		}
	}
}
