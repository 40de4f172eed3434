using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Plays an animation that starts from a given pose: over the blend duration the bones move
	/// from that pose into the animation.
	/// </summary>
	public class BlendAnimationController : IAnimationController
	{
		Matrix[] startTransforms;
		AnimationController animationController;
		float blendDuration;
		float elapsedTime;

		/// <summary>
		/// Creates the blend from the start transforms (by bone index, relative to the parents).
		/// </summary>
		public BlendAnimationController(Matrix[] startTransforms, AnimationController animationController, float blendDuration)
		{
			this.startTransforms = startTransforms;
			this.animationController = animationController;
			this.blendDuration = blendDuration;
		}

		/// <summary>
		/// Advances the blend and the animation.
		/// </summary>
		public void Update(float elapsedTime)
		{
			this.elapsedTime += elapsedTime;
			animationController.Update(elapsedTime);
		}

		/// <summary>
		/// Every bone has a start pose, so every bone is animated.
		/// </summary>
		public bool ContainsAnimationTrack(BonePose pose)
		{
			return true;
		}

		/// <summary>
		/// The start pose blended toward the animation's (bones the animation lacks keep the start
		/// pose).
		/// </summary>
		public Matrix GetBoneCurrentTransform(BonePose pose)
		{
			Matrix start = startTransforms[pose.Index];
			if (!animationController.ContainsAnimationTrack(pose))
			{
				return start;
			}
			Matrix target = animationController.GetBoneCurrentTransform(pose);
			if (elapsedTime >= blendDuration)
			{
				return target;
			}
			return TransformBlender.Blend(start, target, elapsedTime / blendDuration);
		}
	}
}
