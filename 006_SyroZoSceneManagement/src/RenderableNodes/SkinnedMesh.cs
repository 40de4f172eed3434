/*
 * Draws one skinned ModelMesh with a SkinnedMeshEffect. The constructor caches the bounds, face
 * count, material, and the first mesh part's vertex format. Render binds these along with the
 * caller's world matrix and bone palette, then issues a single indexed draw.
 */
using System;
using SyroZo.ContentObjects.AnimationPipeline;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.SceneManagement.RenderableNodes
{
    class SkinnedMesh : ISkinnedMesh
    {
		ModelMesh mesh;
		MaterialProperties materialProperties;
		VertexDeclaration vertexDeclaration;
		int vertexStride;
		AxisAlignedBoundingBoxVolume boundingVolume;
		int numberOfFaces;
		bool hasVertexColor;

		public SkinnedMesh(ModelMesh mesh)
		{
			this.mesh = mesh;
			this.boundingVolume = new AxisAlignedBoundingBoxVolume(mesh.GetMeshBoundingBox().Scale(1.0f));
			this.numberOfFaces = mesh.GetNumberOfFaces();
			this.hasVertexColor = mesh.HasVertexColor();
			materialProperties = GetMaterialProperties(mesh);
			// Only the first mesh part's vertex format and stride are used for the whole mesh.
			vertexDeclaration = mesh.MeshParts[0].VertexDeclaration;
			vertexStride = mesh.MeshParts[0].VertexStride;
		}

		public void Render(IRenderWorkingSet renderSet, Matrix worldTransformation, Matrix[] matrixPalette, MaterialProperties? overrideMaterial)
		{
			SkinnedMeshEffect skinnedMeshEffect = renderSet.CurrentEffect as SkinnedMeshEffect;
			if (skinnedMeshEffect == null)
			{
				throw new ApplicationException("SkinnedMesh expects an instance of SkinnedMeshEffect as current effect.");
			}
			renderSet.RenderServices.GraphicsDevice.VertexDeclaration = vertexDeclaration;
			skinnedMeshEffect.WorldMatrix.CurrentValue = worldTransformation;
			skinnedMeshEffect.SetMatrixPalette(matrixPalette);
			// The shadow pass needs only geometry and bones, so material settings are skipped
			// there.
			if (renderSet.CurrentRenderPass.Value != RenderPass.Shadow)
			{
				skinnedMeshEffect.SetMaterialProperties(MaterialProperties.GetOverriden(materialProperties, overrideMaterial));
			}
			// Parameter changes take effect only after CommitChanges, so it must come before the
			// draw.
			skinnedMeshEffect.CommitChanges();
			renderSet.RenderServices.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, vertexStride);
			renderSet.RenderServices.GraphicsDevice.Indices = mesh.IndexBuffer;
			// Draws the whole mesh as one triangle list from index 0. For example, 100 faces give
			// a vertex range of 300 and 100 triangles.
			renderSet.RenderServices.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numberOfFaces * 3, 0, numberOfFaces);
		}

		static MaterialProperties GetMaterialProperties(ModelMesh mesh)
		{
			MaterialProperties materialProperties = new MaterialProperties();
			// The material is read from the mesh's first effect, which is expected to be a
			// BasicEffect.
			materialProperties.DiffuseTexture = (mesh.Effects[0] as BasicEffect).Texture;
			if (materialProperties.DiffuseTexture == null)
			{
				// Missing textures fall back to white for diffuse and black for glow, so the
				// shader gets a texture either way.
				materialProperties.DiffuseTexture = EffectCache.WhiteTexture;
			}
			materialProperties.GlowMap = mesh.MeshParts[0].Tag as Texture2D;
			if (materialProperties.GlowMap == null)
			{
				materialProperties.GlowMap = EffectCache.BlackTexture;
			}
			materialProperties.MaterialDiffuse = new Vector4((mesh.Effects[0] as BasicEffect).DiffuseColor, 1.0f);
			materialProperties.MaterialSpecularPower = (mesh.Effects[0] as BasicEffect).SpecularPower;
			return materialProperties;
		}

		#region ISkinnedMesh Members

		public IBoundingVolume BoundingVolume
		{
			get { return boundingVolume; }
		}

		public int NumberOfFaces
		{
			get { return numberOfFaces; }
		}

		public bool HasVertexColor
		{
			get { return hasVertexColor; }
		}

		public MaterialProperties Material
		{
			get { return materialProperties; }
		}

		#endregion
	}
}
