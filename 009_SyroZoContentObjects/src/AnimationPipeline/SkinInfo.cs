using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Ties a bone to an entry of a skinned mesh's matrix palette.
	/// </summary>
	public class SkinInfo
	{
		/// <summary>
		/// Creates the skinning entry of a bone.
		/// </summary>
		public SkinInfo(int boneIndex, int paletteIndex, Matrix inverseBindPoseTransform)
		{
			this.BoneIndex = boneIndex;
			this.PaletteIndex = paletteIndex;
			this.InverseBindPoseTransform = inverseBindPoseTransform;
		}

		/// <summary>
		/// The index of the bone in the model.
		/// </summary>
		public int BoneIndex { get; private set; }

		/// <summary>
		/// The index of the entry in the matrix palette.
		/// </summary>
		public int PaletteIndex { get; private set; }

		/// <summary>
		/// Maps the mesh from bind pose into the bone's space.
		/// </summary>
		public Matrix InverseBindPoseTransform { get; private set; }
	}
}
