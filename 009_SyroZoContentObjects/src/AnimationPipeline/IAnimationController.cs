using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Gives bones their current transforms.
	/// </summary>
	public interface IAnimationController
	{
		/// <summary>
		/// Whether the controller animates this bone.
		/// </summary>
		bool ContainsAnimationTrack(BonePose pose);

		/// <summary>
		/// The current transform of the bone, relative to its parent.
		/// </summary>
		Matrix GetBoneCurrentTransform(BonePose pose);
	}
}
