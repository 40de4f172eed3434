using System.Linq;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionShapes
{
    /// <summary>
    /// Represents a triangle that references its vertices from an array of
    /// 3D position. Used in <see cref="TriangleMeshCollisionShape"/>.
    /// </summary>
    public class IndexedTriangle : IVolumeShape
    {
        /// <summary>
        /// The indices of the three vertices of the triangle in the array of
        /// triangular vertices.
        /// </summary>
        public int[] VertexIndices = new int[3];
        /// <summary>
        /// The bounding box of the triangle.
        /// </summary>
        private BoundingBox boundingVolume;

        /// <summary>
        /// The normal of the triangle.
        /// </summary>
        public Vector3 Normal;

        /// <summary>
        /// The flags which signal wheter the line segment is a feature of
        /// the triangle.
        /// </summary>
        public int FeatureFlags;

        /// <summary>
        /// A flag used to signify that vertex 0 is a feature of the mesh.
        /// </summary>
        public const int Vertex0Bit = 1;

        /// <summary>
        /// A flag used to signify that vertex 1 is a feature of the mesh.
        /// </summary>
        public const int Vertex1Bit = 2;

        /// <summary>
        /// A flag used to signify that vertex 2 is a feature of the mesh.
        /// </summary>
        public const int Vertex2Bit = 4;

        /// <summary>
        /// A flag used to signify that edge 0 is a feature of the mesh.
        /// </summary>
        public const int Edge0Bit = 8;

        /// <summary>
        /// A flag used to signify that edge 1 is a feature of the mesh.
        /// </summary>
        public const int Edge1Bit = 16;

        /// <summary>
        /// A flag used to signify that edge 2 is a feature of the mesh.
        /// </summary>
        public const int Edge2Bit = 32;

        /// <summary>
        /// Initializes a new IndexedTriangle.
        /// </summary>
        /// <param name="vertex0Index">The index of vertex 0 in the <see cref="TriangleMeshCollisionShape"/>.</param>
        /// <param name="vertex1Index">The index of vertex 1 in the <see cref="TriangleMeshCollisionShape"/>.</param>
        /// <param name="vertex2Index">The index of vertex 2 in the <see cref="TriangleMeshCollisionShape"/>.</param>
        /// <param name="boundingVolume">The local bounding volume of the triangle.</param>
        /// <param name="normal">The precalcualted normal.</param>
        public IndexedTriangle(int vertex0Index, int vertex1Index, int vertex2Index,
            BoundingBox boundingVolume, Vector3 normal)
        {
            // The indices point into the owning mesh's vertex array and are not range-checked
            // here, so they must be valid for that array.
            VertexIndices[0] = vertex0Index;
            VertexIndices[1] = vertex1Index;
            VertexIndices[2] = vertex2Index;

            // The box is stored as given, in the triangle's local space, and is never recomputed,
            // so it must match the three vertices.
            this.boundingVolume = boundingVolume;

            // Stored without normalizing; any code that needs unit length relies on the caller
            // passing a unit normal.
            Normal = normal;
        }

        /// <summary>
        /// Gets the local bounding volume of the triangle.
        /// </summary>
        public BoundingBox BoundingVolume
        {
            get { return boundingVolume; }
        }
    }
}
