using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The bone poses of a model, by bone index.
	/// </summary>
	public class BonePoseCollection : IEnumerable<BonePose>
	{
		BonePose[] poses;
		List<BonePose> roots = new List<BonePose>();

		BonePoseCollection(int count)
		{
			poses = new BonePose[count];
		}

		/// <summary>
		/// Makes one pose per bone, with the same tree.
		/// </summary>
		public static BonePoseCollection FromModelBoneCollection(ModelBoneCollection bones)
		{
			BonePoseCollection collection = new BonePoseCollection(bones.Count);
			foreach (ModelBone bone in bones)
			{
				if (bone.Parent == null)
				{
					collection.roots.Add(collection.Add(bone, null));
				}
			}
			return collection;
		}

		BonePose Add(ModelBone bone, BonePose parent)
		{
			BonePose pose = new BonePose(bone, parent);
			poses[bone.Index] = pose;
			foreach (ModelBone child in bone.Children)
			{
				Add(child, pose);
			}
			return pose;
		}

		/// <summary>
		/// The number of bones.
		/// </summary>
		public int Count
		{
			get { return poses.Length; }
		}

		/// <summary>
		/// The pose of a bone index.
		/// </summary>
		public BonePose this[int index]
		{
			get { return poses[index]; }
		}

		/// <summary>
		/// The first pose of a bone name; throws KeyNotFoundException if there is none.
		/// </summary>
		public BonePose this[string name]
		{
			get
			{
				foreach (BonePose pose in poses)
				{
					if (pose.Name == name)
					{
						return pose;
					}
				}
				throw new KeyNotFoundException("There is no bone named '" + name + "'.");
			}
		}

		/// <summary>
		/// Writes each bone's current transform times those of its ancestors, by bone index.
		/// </summary>
		public void CopyAbsoluteTransformsTo(Matrix[] destinationBoneTransforms)
		{
			foreach (BonePose root in roots)
			{
				CopyAbsoluteTransforms(root, Matrix.Identity, destinationBoneTransforms);
			}
		}

		static void CopyAbsoluteTransforms(BonePose pose, Matrix parentTransform, Matrix[] destinationBoneTransforms)
		{
			Matrix transform = pose.GetCurrentTransform() * parentTransform;
			destinationBoneTransforms[pose.Index] = transform;
			foreach (BonePose child in pose.Children)
			{
				CopyAbsoluteTransforms(child, transform, destinationBoneTransforms);
			}
		}

		/// <summary>
		/// The poses in bone index order.
		/// </summary>
		public IEnumerator<BonePose> GetEnumerator()
		{
			return ((IEnumerable<BonePose>)poses).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
