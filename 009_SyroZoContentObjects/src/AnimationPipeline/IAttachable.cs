using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Something that follows a bone of an animated model.
	/// </summary>
	public interface IAttachable
	{
		/// <summary>
		/// The bone followed.
		/// </summary>
		BonePose AttachedBone { get; }

		/// <summary>
		/// The local transform times the bone's absolute pose (and the model's world transform
		/// when IsAbsolute); set by the model on every update.
		/// </summary>
		Matrix CombinedTransform { get; set; }

		/// <summary>
		/// The offset from the bone.
		/// </summary>
		Matrix LocalTransform { get; }

		/// <summary>
		/// Whether CombinedTransform is in world space rather than model space.
		/// </summary>
		bool IsAbsolute { get; }
	}
}
