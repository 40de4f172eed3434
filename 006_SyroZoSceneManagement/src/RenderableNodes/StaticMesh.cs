/*
 * Wraps an XNA ModelMesh for drawing with the static mesh effect. The constructor caches what the
 * draw needs: the bounding box, the face count, the vertex colour flag, a material from the first
 * BasicEffect and the vertex layout from the first mesh part. Render then checks the current
 * effect, sets its parameters, commits them and issues one indexed triangle-list draw of the
 * mesh's buffers.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.SceneManagement.EffectManagement;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.SceneManagement.RenderableNodes
{
    class StaticMesh : IStaticMesh
    {
        public StaticMesh(ModelMesh mesh)
        {
            this.mesh = mesh;
            this.boundingVolume = new AxisAlignedBoundingBoxVolume(mesh.GetMeshBoundingBox());
            this.numberOfFaces = mesh.GetNumberOfFaces();
            this.hasVertexColor = mesh.HasVertexColor();

            this.materialProperties = GetMaterialProperties(mesh);

            // Only the first mesh part's vertex declaration and stride are read, and the whole
            // mesh is drawn with this single layout.
            this.vertexDeclaration = mesh.MeshParts[0].VertexDeclaration;
            this.vertexStride = mesh.MeshParts[0].VertexStride;
        }

        public void Render(IRenderWorkingSet renderSet, Matrix worldTransformation, Nullable<MaterialProperties> overrideMaterial)
        {
            // Throws unless a StaticMeshEffect has been made the current effect before this call.
            StaticMeshEffect effect = renderSet.CurrentEffect as StaticMeshEffect;
            if (effect == null)
                throw new ApplicationException("StaticMesh expects an instance of StaticMeshEffect as current effect.");

            // Meshes with vertex colours get a zero addition and others get (1, 1, 1, 1); it is
            // set on every draw so a value left by a previous mesh doesn't carry over.
            if (hasVertexColor)
            {
                effect.VertexColorAddition.CurrentValue = vertexColorAdditionForVertexColoredMeshes;
            }
            else
            {
                effect.VertexColorAddition.CurrentValue = vertexColorAdditionForNormalMeshes;
            }

            renderSet.RenderServices.GraphicsDevice.VertexDeclaration = vertexDeclaration;

            effect.WorldMatrix.CurrentValue = worldTransformation;
            // Material is skipped in the shadow pass; otherwise any override is combined with the
            // mesh's own material.
            if (renderSet.CurrentRenderPass.Value != RenderPass.Shadow)
                effect.SetMaterialProperties(MaterialProperties.GetOverriden(materialProperties, overrideMaterial));

            // Parameter changes are committed before the draw so that it uses them.
            effect.CommitChanges();

            renderSet.RenderServices.GraphicsDevice.Vertices[0].SetSource(mesh.VertexBuffer, 0, vertexStride);
            renderSet.RenderServices.GraphicsDevice.Indices = mesh.IndexBuffer;
            // The vertex count and primitive count both come from the face count: 100 faces give
            // 300 and 100, starting at index 0.
            renderSet.RenderServices.GraphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, numberOfFaces * 3, 0, numberOfFaces);
        }

        private static MaterialProperties GetMaterialProperties(ModelMesh mesh)
        {
            MaterialProperties materialProperties = new MaterialProperties();

            // Diffuse texture, colour and specular power come from the first effect. A missing
            // texture falls back to white, and a missing glow map, read from the first part's Tag,
            // falls back to black.
            materialProperties.DiffuseTexture = (mesh.Effects[0] as BasicEffect).Texture;
            if (materialProperties.DiffuseTexture == null)
                materialProperties.DiffuseTexture = EffectCache.WhiteTexture;

            materialProperties.GlowMap = mesh.MeshParts[0].Tag as Texture2D;
            if (materialProperties.GlowMap == null)
                materialProperties.GlowMap = EffectCache.BlackTexture;

            materialProperties.MaterialDiffuse = new Vector4((mesh.Effects[0] as BasicEffect).DiffuseColor, 1f);
            materialProperties.MaterialSpecularPower = (mesh.Effects[0] as BasicEffect).SpecularPower;

            return materialProperties;
        }

        ModelMesh mesh;

        MaterialProperties materialProperties;

        VertexDeclaration vertexDeclaration;

        int vertexStride;

        AxisAlignedBoundingBoxVolume boundingVolume;
        public IBoundingVolume BoundingVolume
        {
            get { return boundingVolume; }
        }

        int numberOfFaces;
        public int NumberOfFaces
        {
            get { return numberOfFaces; }
        }

        bool hasVertexColor;
        public bool HasVertexColor
        {
            get { return hasVertexColor; }
        }

        Vector4 vertexColorAdditionForNormalMeshes = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);
        Vector4 vertexColorAdditionForVertexColoredMeshes = new Vector4(0f, 0f, 0f, 0f);

        public object InternalData
        {
            get { return mesh; }
        }

        public MaterialProperties Material
        {
            get { return materialProperties; }
        }
    }
}
