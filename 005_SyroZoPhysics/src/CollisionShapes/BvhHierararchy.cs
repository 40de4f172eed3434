/*
 * Gives a triangle edge a sorted pair of vertex indices, so that the same edge reached from two
 * triangles compares equal. The edge also carries flags and feature bits. A generic hierarchy node
 * stores a bounding box, an optional object, a parent and two child slots. Its box-overlap test
 * compares only those boxes.
 */
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionShapes
{
    class IndexedTriangleEdge
    {
        public IndexedTriangle Triangle;
        public int Vertex0Index, Vertex1Index;
        public bool IsShared;
        public bool IsConcave;
        public int EdgeFeatureBit;
        public int VerticesFeatureBits;

        /// <summary>
        /// Stores the two indices in ascending order, so an edge given as (7, 3) ends up with
        /// Vertex0Index 3 and Vertex1Index 7. The same edge reached as (3, 7) from a neighbouring
        /// triangle then has identical index fields.
        /// </summary>
        public IndexedTriangleEdge(IndexedTriangle triangle,
            int vertex0Index, int vertex1Index, int edgeFeatureBit, int verticesFeatureBits)
        {
            this.Triangle = triangle;
            if (vertex0Index < vertex1Index)
            {
                this.Vertex0Index = vertex0Index; this.Vertex1Index = vertex1Index;
            }
            else
            {
                this.Vertex0Index = vertex1Index; this.Vertex1Index = vertex0Index;
            }
            this.EdgeFeatureBit = edgeFeatureBit;
            this.VerticesFeatureBits = verticesFeatureBits;
        }

        /// <summary>
        /// Equality looks only at the sorted index pair and ignores the owning triangle and every
        /// flag. Two edges of different triangles that both join vertices 3 and 7 therefore compare
        /// equal.
        /// </summary>
        public static bool operator ==(IndexedTriangleEdge edge1, IndexedTriangleEdge edge2)
        {
            return edge1.Vertex0Index == edge2.Vertex0Index &&
                        edge1.Vertex1Index == edge2.Vertex1Index;
        }
        /// <summary>
        /// Exact negation of ==: true as soon as either sorted index differs.
        /// </summary>
        public static bool operator !=(IndexedTriangleEdge edge1, IndexedTriangleEdge edge2)
        {
            return edge1.Vertex0Index != edge2.Vertex0Index ||
                        edge1.Vertex1Index != edge2.Vertex1Index;
        }
    }


    /// <summary>
    /// A bounding volume hierarchy node.
    /// </summary>
    class BvhNode<T> where T: IVolumeShape
    {
        private BoundingBox boundingVolume;
        private T volumeObject;
        private BvhNode<T> parent;
        /// <summary>
        /// Two child slots, both null on construction, so a branch splits into at most two
        /// subtrees.
        /// </summary>
        private BvhNode<T>[] children = new BvhNode<T>[2];

        public BvhNode(BvhNode<T> parent, BoundingBox boundingVolume, T volumeObject)
        {
            this.parent = parent;
            this.boundingVolume = boundingVolume;
            this.volumeObject = volumeObject;
        }

        /// <summary>
        /// A leaf is a node for an actual object, rather than a branch of the hierarchy.
        /// </summary>
        public bool IsLeaf
        {
            // A node created with a null object counts as a branch rather than a leaf.
            get { return this.volumeObject != null; }
        }

        /// <summary>
        /// Returns true if, and only if, this node's bounding volume
        /// overlaps with that of another node.
        /// </summary>
        private bool Overlaps(BvhNode<T> other)
        {
            return this.boundingVolume.Intersects(other.boundingVolume);
        }
    }
}
