/*
 * Turns an XNA Model into a subtree of mesh nodes and drives them from the bone hierarchy.
 * Construction reads the bone transforms and, if present, animation and skinning data from the
 * model Tag, then creates one static or skinned child per mesh. Each Update advances the animation
 * controllers, copies the resulting absolute bone transforms into pose, and pushes them to the
 * children. Rigid meshes get their parent bone's transform, skinned meshes get a matrix palette,
 * and attached objects follow their bone. The node itself is never rendered, and its bounds are
 * the merged bounds of its children.
 */
using System;
using System.Collections.Generic;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;

namespace SyroZo.SceneManagement.RenderableNodes
{
    public class ModelSceneNode : Object3DSceneNode, IAnimated
    {
		/// <summary>
		/// Largest palette a skinned mesh may have; ExtractAnimationInformation throws when a mesh
		/// needs more entries than this.
		/// </summary>
		const int maxPaletteSize = 32;
		Model model;
		bool updateCalled;
		bool updateEnabled = true;
		AxisAlignedBoundingBoxVolume boundingVolume;
		IList<IAttachable> attachedObjects = new List<IAttachable>();
		AnimationInfoCollection animations;
		Dictionary<string, IAnimationController> animationControllers = 
			new Dictionary<string, IAnimationController>();
		BonePoseCollection bonePoses;
		SceneNode[] meshSceneNodes;
		/// <summary>
		/// parentIds[i] is the index of the bone that mesh i hangs from. meshSceneNodes, parentIds,
		/// skinInfo and matrixPalettes are all indexed by mesh.
		/// </summary>
		int[] parentIds;
		SkinInfoCollection[] skinInfo;
		Matrix[] pose;
		/// <summary>
		/// One palette per mesh. A null entry, or a null array, marks a rigid mesh. The same test
		/// chose the child node type in CreateHierarchy, which is why the casts in Update match the
		/// children.
		/// </summary>
		Matrix[][] matrixPalettes;

		public ModelSceneNode(SceneManager sceneManager, Model model)
            : base(sceneManager)
        {
			if (model == null)
			{
				throw new ArgumentNullException("model");
			}
			this.model = model;
			Initialze();
		}

		public int GetMeshBoneIndex(int meshIndex)
		{
			return parentIds[meshIndex];
		}

		/// <summary>
		/// Linear search that returns the first mesh whose parent bone matches, and throws if no
		/// mesh does.
		/// </summary>
		public int GetMeshIndexByBoneIndex(int boneIndex)
		{
			int index = 0;
			foreach (int parentId in parentIds)
			{
				if (parentId == boneIndex)
				{
					return index;
				}
				index++;
			}
			throw new ApplicationException("The bone does not have a mesh.");
		}

		#region IAnimatedObject Members

		public bool UpdateEnabled
		{
			get
			{
				return updateEnabled;
			}
			set
			{
				updateEnabled = value;
			}
		}

		public void Update(float elapsedTime)
		{
			if (!NeedsUpdate)
			{
				return;
			}

			// The flag is cleared before the children are touched. It tracks this node's own
			// WorldTransformation assignments, not the children's.
			ResetWorldTransformationChanged();
			Matrix worldTransformation = WorldTransformation;
			foreach (KeyValuePair<string, IAnimationController> animationController in animationControllers)
			{
				(animationController.Value as AnimationController).Update(elapsedTime);
			}
			// From here on, pose holds the animated absolute (model-space) bone transforms.
			bonePoses.CopyAbsoluteTransformsTo(pose);
            Matrix temp;
			for (int i = 0; i < meshSceneNodes.Length; i++)
			{
				Object3DSceneNode object3DSceneNode = meshSceneNodes[i] as Object3DSceneNode;
				if (matrixPalettes == null || matrixPalettes[i] == null)
				{
					// Row-vector order: the bone transform is applied first, then the node's world
					// transform.
					object3DSceneNode.WorldTransformation = pose[parentIds[i]] * worldTransformation;
				}
				else
				{
					SkinInfoCollection skinInfo = this.skinInfo[i];
					foreach (SkinInfo skinInfoItem in skinInfo)
					{
						temp = skinInfoItem.InverseBindPoseTransform;
						// Each palette entry is the inverse bind pose times the animated absolute
						// bone transform, which moves a vertex from bind space to its animated
						// model-space position.
						Matrix.Multiply(ref temp, ref pose[skinInfoItem.BoneIndex], out matrixPalettes[i][skinInfoItem.PaletteIndex]);
					}
					(object3DSceneNode as SkinnedMeshSceneNode).MatrixPalette = matrixPalettes[i];
					// The palette already places skinned vertices within the model, so the child
					// only takes the model's world transform.
					object3DSceneNode.WorldTransformation = worldTransformation;
				}
			}
            foreach (IAttachable attachedObject in attachedObjects)
            {
                if (attachedObject.IsAbsolute)
                {
					// Absolute attachments get world-space transforms. The others stay in model
					// space relative to this node.
					attachedObject.CombinedTransform = attachedObject.LocalTransform * pose[attachedObject.AttachedBone.Index] * worldTransformation;
                }
                else
                {
                    attachedObject.CombinedTransform = attachedObject.LocalTransform * pose[attachedObject.AttachedBone.Index];
                }
            }
			updateCalled = true;
		}

		bool NeedsUpdate
		{
			get
			{
				// Animated models update every frame. Static ones update only on the first call or
				// after the world transform changes.
				if (animations != null && animations.Count > 0)
				{
					return true;
				}
                if (this.WorldTransformationChanged)
                {
                    return true;
                }
				if (!updateCalled)
				{
					return true;
				}
				return false;
			}
		}

        public override IBoundingVolume BoundingVolume
        {
            get
            {
				// The children's transforms, and so their bounds, are only set once Update has
				// run.
				if (!updateCalled)
				{
					Update(0);
				}
                BoundingBox? boundingBox = null;
				foreach (SceneNode child in meshSceneNodes)
				{
					Object3DSceneNode object3DSceneNode = (Object3DSceneNode)child;
					AxisAlignedBoundingBoxVolume aaBoundingVolume = object3DSceneNode.BoundingVolume as AxisAlignedBoundingBoxVolume;
					if (aaBoundingVolume != null)
					{
						if (!boundingBox.HasValue)
						{
							boundingBox = aaBoundingVolume.BoundingBox;
						}
						else
						{
							boundingBox = BoundingBox.CreateMerged(boundingBox.Value, aaBoundingVolume.BoundingBox);
						}
					}
				}
				if (boundingBox.HasValue)
				{
					// The same volume instance is reused across calls and updated in place.
					if (boundingVolume == null)
					{
						boundingVolume = new AxisAlignedBoundingBoxVolume(boundingBox.Value);
					}
					else
					{
						boundingVolume.BoundingBox = boundingBox.Value;
					}
					return boundingVolume;
				}
				else
				{
					// Reached when no child has axis-aligned bounds.
					return NullBoundingVolume.Singletone;
				}
            }
        }

        public IList<IAttachable> AttachedObjects
        {
            get
            {
                return attachedObjects;
            }
        }

		public AnimationInfoCollection Animations
		{
			get
			{
				return animations;
			}
		}

		public IDictionary<string, IAnimationController> AnimationControllers
		{
			get
			{
				return animationControllers;
			}
		}

		public BonePoseCollection BonePoses
		{
			get
			{
				return bonePoses;
			}
		}

		void Initialze()
		{
			// pose starts at the model's rest absolute transforms, so CreateHierarchy can place
			// the children before any Update.
			bonePoses = BonePoseCollection.FromModelBoneCollection(model.Bones);
            pose = new Matrix[model.Bones.Count];
			model.CopyAbsoluteBoneTransformsTo(pose);
			Dictionary<string, object> modelTagInfo = model.Tag as Dictionary<string, object>;
			if (modelTagInfo != null)
			{
				// Without a dictionary tag there are no animations or palettes, and every mesh
				// becomes a static child.
				ExtractAnimationInformation(modelTagInfo);
			}
			CreateHierarchy();
		}

		void ExtractAnimationInformation(Dictionary<string, object> modelTagInfo)
		{
			animations = AnimationInfoCollection.FromModel(model);
			animationControllers = new Dictionary<string, IAnimationController>();
			foreach (KeyValuePair<string, AnimationInfo> animateInfo in animations)
			{
				// One spline interpolation controller per animation, keyed by the animation's
				// name.
				animationControllers.Add(animateInfo.Key, new InterpolationController(animateInfo.Value, InterpolationMethod.Spline));
			}
			// A dictionary tag must carry a SkinInfo array; otherwise construction fails.
			skinInfo = modelTagInfo["SkinInfo"] as SkinInfoCollection[];
			if (skinInfo == null)
			{
				throw new Exception("Model processor must pass skinning info through the tag.");
			}

			matrixPalettes = new Matrix[model.Meshes.Count][];
			// Meshes past skinInfo.Length keep null palettes and are treated as rigid.
			for (int i = 0; i < skinInfo.Length; i++)
			{
				if (model.Meshes[i].IsSkinned())
				{
					matrixPalettes[i] = new Matrix[skinInfo[i].Count];
				}
				else
				{
					matrixPalettes[i] = null;
				}
			}
			for (int j = 0; j < model.Meshes.Count; j++)
			{
				if (matrixPalettes[j] != null && matrixPalettes[j].Length > maxPaletteSize)
				{
					throw new Exception("Model has too many skinned bones for the matrix palette.");
				}
			}
		}

		void CreateHierarchy()
		{
            meshSceneNodes = new SceneNode[model.Meshes.Count];
			parentIds = new int[model.Meshes.Count];
			for (int i = 0; i < model.Meshes.Count; i++)
			{
                parentIds[i] = model.Meshes[i].ParentBone.Index;
				if (matrixPalettes == null || matrixPalettes[i] == null)
				{
					// The node knows how to render a rigid static mesh
					StaticMeshSceneNode staticMeshNode = new StaticMeshSceneNode(SceneManager);
					staticMeshNode.StaticMesh = new StaticMesh(model.Meshes[i]);
					staticMeshNode.WorldTransformation = pose[model.Meshes[i].ParentBone.Index];
                    meshSceneNodes[i] = staticMeshNode;
					// Names the child after the nearest named bone, walking from the mesh's parent
					// bone toward the root.
					for (Microsoft.Xna.Framework.Graphics.ModelBone bone = model.Meshes[i].ParentBone; bone != null; bone = bone.Parent)
					{
						if (!string.IsNullOrEmpty(bone.Name))
						{
							staticMeshNode.Name = bone.Name;
							break;
						}
					}
					Children.Add(staticMeshNode);
				}
				else
				{
					// Here is is a skinned mesh and needs a special node to handle its skinned nature
					SkinnedMeshSceneNode skinnedMeshNode = new SkinnedMeshSceneNode(SceneManager);
					skinnedMeshNode.SkinnedMesh = new SkinnedMesh(model.Meshes[i]);
					skinnedMeshNode.WorldTransformation = pose[model.Meshes[i].ParentBone.Index];
                    meshSceneNodes[i] = skinnedMeshNode;
					for (Microsoft.Xna.Framework.Graphics.ModelBone bone = model.Meshes[i].ParentBone; bone != null; bone = bone.Parent)
					{
						if (!string.IsNullOrEmpty(bone.Name))
						{
							skinnedMeshNode.Name = bone.Name;
							break;
						}
					}
					Children.Add(skinnedMeshNode);
				}
			}
		}

        #endregion

        #region Object3D Methods

        public override int Render(IRenderWorkingSet renderingSet)
        {
            throw new InvalidOperationException("This node is not intended to be rendered.");
        }

		/// <summary>
		/// Bounds are computed on demand from the children in BoundingVolume, so there is nothing
		/// to refresh here.
		/// </summary>
		protected override void UpdateBoundingVolume()
        {
		}

        protected override string EffectName
        {
            get { throw new Exception("The method or operation is not implemented."); }
        }

        protected override bool CanBeRendered
        {
            // Makes RegisterForRendering return early for this node; only its children register.
            get { return false; }
        }
        #endregion
    }
}
