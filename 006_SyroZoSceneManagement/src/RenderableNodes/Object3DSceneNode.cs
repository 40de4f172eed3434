/*
 * Base for scene nodes that draw 3D geometry. It holds the world transform, the blending, depth
 * and shadow flags, and an optional material override, and turns them into render requests.
 * RegisterForRendering queues cached RenderInstance objects for the shadow pass and for either the
 * transparent or the solid pass. Derived Render methods pair SetSharedParameters before drawing
 * with ResetParameters after it, within the same pass.
 */
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderableNodes
{
	public abstract class Object3DSceneNode : SceneNode, IRenderable, IObject3D, IPositioned3D
	{
		IBoundingVolume boundingVolume;
		bool needsAlphaBlending;
		bool isShadowCaster = true;
		bool isShadowReceiver = true;
		bool isUseAdditiveBlending;
		bool depthBufferWriteEnable = true;
		MaterialProperties? overrideMaterial = null;
		Matrix worldTransformation = Matrix.Identity;
		/// <summary>
		/// Each request is created on first registration and then reused, so EffectName is read
		/// only at that moment.
		/// </summary>
		RenderInstance shadowCastingRequest;
		RenderInstance transparentRequest;
		RenderInstance solidRequest;
		bool renderEnabled = true;
		bool worldTransformationChanged;

		public Object3DSceneNode(SceneManager sceneManager)
			: base(sceneManager)
		{
		}

		/// <summary>
		/// Falls back to SceneNode's null volume until a subclass calls SetBoundingVolume.
		/// </summary>
		public override IBoundingVolume BoundingVolume
		{
			get
			{
				if (boundingVolume == null)
				{
					return base.BoundingVolume;
				}
				return boundingVolume;
			}
		}

		public bool NeedsAlphaBlending
		{
			get
			{
				return needsAlphaBlending;
			}
			set
			{
				needsAlphaBlending = value;
			}
		}

		public bool IsShadowCaster
		{
			get
			{
				return isShadowCaster;
			}
			set
			{
				isShadowCaster = value;
			}
		}

		public bool IsShadowReceiver
		{
			get
			{
				return isShadowReceiver;
			}
			set
			{
				isShadowReceiver = value;
			}
		}

		public bool IsUsingAdditiveBlending
		{
			get
			{
				return isUseAdditiveBlending;
			}
			set
			{
				isUseAdditiveBlending = value;
			}
		}

		public bool DepthBufferWriteEnable
		{
			get
			{
				return depthBufferWriteEnable;
			}
			set
			{
				depthBufferWriteEnable = value;
			}
		}

		public MaterialProperties? OverrideMaterial
		{
			get
			{
				return overrideMaterial;
			}
			set
			{
				overrideMaterial = value;
			}
		}

		#region IRenderable Members

		public Matrix WorldTransformation
		{
			get
			{
				return worldTransformation;
			}
			set
			{
				worldTransformation = value;
				// Derived bounds are refreshed before the change flag is raised. ModelSceneNode
				// reads this flag and clears it with ResetWorldTransformationChanged.
				UpdateBoundingVolume();
				worldTransformationChanged = true;
			}
		}

		public bool RenderEnabled
		{
			get
			{
				return renderEnabled;
			}
			set
			{
				renderEnabled = value;
			}
		}

		public virtual void RegisterForRendering(IRenderWorkingSet renderingSet)
		{
			if (!CanBeRendered)
			{
				return;
			}
			// The shadow request is queued in addition to the colour pass, not instead of it.
			if (IsShadowCaster)
			{
				if (shadowCastingRequest == null)
				{
					shadowCastingRequest = new RenderInstance(this, RenderPass.Shadow, EffectName, null);
				}
				renderingSet.RegisterForRendering(shadowCastingRequest);
			}

			// Exactly one of the transparent and solid requests is queued per call.
			if (needsAlphaBlending)
			{
				if (transparentRequest == null)
				{
					transparentRequest = new RenderInstance(this, RenderPass.Transparent, EffectName, null);
				}
				renderingSet.RegisterForRendering(transparentRequest);
			}
			else
			{
				if (solidRequest == null)
				{
					solidRequest = new RenderInstance(this, RenderPass.Solid, EffectName, null);
				}
				renderingSet.RegisterForRendering(solidRequest);
			}
		}

		#endregion

		protected void SetBoundingVolume(IBoundingVolume boundingVolume)
		{
			this.boundingVolume = boundingVolume;
		}

		protected void SetSharedParameters(IRenderWorkingSet renderingSet)
		{
			// Expects the current effect to be an Object3DEffect.
			Object3DEffect object3DEffect = renderingSet.CurrentEffect as Object3DEffect;
			if (renderingSet.CurrentRenderPass == RenderPass.Transparent)
			{
				object3DEffect.SetNeedsAlphaBlending(true);
			}
			else
			{
				object3DEffect.SetNeedsAlphaBlending(false);
			}
			// The shadow pass leaves the blend and depth state untouched.
			if (renderingSet.CurrentRenderPass.Value != RenderPass.Shadow)
			{
				if (isUseAdditiveBlending)
				{
					// A destination blend of One adds the source colour onto what is already
					// drawn.
					renderingSet.RenderServices.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
				}
				if (!depthBufferWriteEnable)
				{
					renderingSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
				}
			}
		}

		protected void ResetParameters(IRenderWorkingSet renderingSet)
		{
			// Writes fixed values (InverseSourceAlpha, depth writes on) rather than whatever the
			// device held before SetSharedParameters.
			if (renderingSet.CurrentRenderPass.Value != RenderPass.Shadow)
			{
				if (isUseAdditiveBlending)
				{
					renderingSet.RenderServices.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;
				}
				if (!depthBufferWriteEnable)
				{
					renderingSet.RenderServices.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
				}
			}
		}

		protected bool WorldTransformationChanged
		{
			get
			{
				return worldTransformationChanged;
			}
		}

		protected void ResetWorldTransformationChanged()
		{
			worldTransformationChanged = false;
		}

		public abstract int Render(IRenderWorkingSet renderingSet);

		protected abstract void UpdateBoundingVolume();

		protected abstract string EffectName
		{
			get;
		}

		protected abstract bool CanBeRendered
		{
			get;
		}
	}
}
