using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.ContentObjects.AnimationPipeline
{
	/// <summary>
	/// The animated pose of one bone of a model.
	/// </summary>
	public class BonePose
	{
		List<BonePose> children = new List<BonePose>();

		internal BonePose(ModelBone bone, BonePose parent)
		{
			this.Name = bone.Name;
			this.Index = bone.Index;
			this.DefaultTransform = bone.Transform;
			this.Parent = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
		}

		/// <summary>
		/// The name of the bone.
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// The index of the bone in the model.
		/// </summary>
		public int Index { get; private set; }

		/// <summary>
		/// The parent bone, null for a root.
		/// </summary>
		public BonePose Parent { get; private set; }

		/// <summary>
		/// The child bones.
		/// </summary>
		public IEnumerable<BonePose> Children
		{
			get { return children; }
		}

		/// <summary>
		/// The bone's transform relative to its parent in the model (the rest pose).
		/// </summary>
		public Matrix DefaultTransform { get; private set; }

		/// <summary>
		/// The controller that moves the bone; null leaves it in its rest pose.
		/// </summary>
		public IAnimationController CurrentController { get; set; }

		/// <summary>
		/// The transform relative to the parent: the controller's when it animates this bone,
		/// otherwise the rest pose.
		/// </summary>
		public Matrix GetCurrentTransform()
		{
			if (CurrentController != null && CurrentController.ContainsAnimationTrack(this))
			{
				return CurrentController.GetBoneCurrentTransform(this);
			}
			return DefaultTransform;
		}
	}
}
