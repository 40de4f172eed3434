using Microsoft.Xna.Framework;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// Ties a bone to an entry of a skinned mesh's matrix palette; read from the model's data.
	/// </summary>
	public class SkinInfo
	{
		/// <summary>
		/// The index of the bone in the model.
		/// </summary>
		public int BoneIndex { get; set; }

		/// <summary>
		/// The index of the entry in the matrix palette.
		/// </summary>
		public int PaletteIndex { get; set; }

		/// <summary>
		/// Maps the mesh from bind pose into the bone's space.
		/// </summary>
		public Matrix InverseBindPoseTransform { get; set; }
	}
}
