using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyroZo.Utilities
{
	/// <summary>
	/// Reads geometry facts of a model mesh from its vertex buffer and vertex declarations.
	/// </summary>
	public static class ModelMeshExtension
	{
		/// <summary>
		/// Returns the position of every vertex in the mesh's vertex buffer, in buffer order, so an
		/// index of the index buffer picks its vertex. The layout and stride of the first mesh
		/// part are used for the whole buffer.
		/// </summary>
		public static Vector3[] GetMeshVertices(this ModelMesh mesh)
		{
			ModelMeshPart part = mesh.MeshParts[0];
			int stride = part.VertexStride;
			int positionOffset = 0;
			foreach (VertexElement element in part.VertexDeclaration.GetVertexElements())
			{
				if (element.VertexElementUsage == VertexElementUsage.Position)
				{
					positionOffset = element.Offset;
					break;
				}
			}

			byte[] data = new byte[mesh.VertexBuffer.SizeInBytes];
			mesh.VertexBuffer.GetData<byte>(data);
			Vector3[] vertices = new Vector3[data.Length / stride];
			for (int i = 0; i < vertices.Length; i++)
			{
				int offset = i * stride + positionOffset;
				vertices[i] = new Vector3(
					BitConverter.ToSingle(data, offset),
					BitConverter.ToSingle(data, offset + 4),
					BitConverter.ToSingle(data, offset + 8));
			}
			return vertices;
		}

		/// <summary>
		/// Returns the smallest box holding every vertex of the mesh; a mesh without vertices
		/// gives a box of zero size at the origin.
		/// </summary>
		public static BoundingBox GetMeshBoundingBox(this ModelMesh mesh)
		{
			Vector3[] vertices = mesh.GetMeshVertices();
			if (vertices.Length == 0)
				return new BoundingBox();
			BoundingBox box = new BoundingBox(vertices[0], vertices[0]);
			foreach (Vector3 vertex in vertices)
				BoundingBoxExtension.GrowToContain(ref box, vertex);
			return box;
		}

		/// <summary>
		/// Returns the number of triangles over all mesh parts.
		/// </summary>
		public static int GetNumberOfFaces(this ModelMesh mesh)
		{
			int faces = 0;
			foreach (ModelMeshPart part in mesh.MeshParts)
				faces += part.PrimitiveCount;
			return faces;
		}

		/// <summary>
		/// True if any mesh part's vertices carry a color.
		/// </summary>
		public static bool HasVertexColor(this ModelMesh mesh)
		{
			return HasElement(mesh, VertexElementUsage.Color);
		}

		/// <summary>
		/// True if any mesh part's vertices carry bone indices for skinning.
		/// </summary>
		public static bool IsSkinned(this ModelMesh mesh)
		{
			return HasElement(mesh, VertexElementUsage.BlendIndices);
		}

		private static bool HasElement(ModelMesh mesh, VertexElementUsage usage)
		{
			foreach (ModelMeshPart part in mesh.MeshParts)
			{
				foreach (VertexElement element in part.VertexDeclaration.GetVertexElements())
				{
					if (element.VertexElementUsage == usage)
						return true;
				}
			}
			return false;
		}
	}
}
