/*
 * Turns a raw vertex and index list into collision triangles with per-triangle feature flags.
 * Process first welds vertices closer than the tolerance, shrinking the vertex array and rewriting
 * the index array in place. It then reads the indices in triples to build triangles with bounding
 * boxes and normals. Each triangle contributes three edges, and equal edges are paired. Shared
 * convex edges enable their edge and vertex bits, and boundary edges do so only when
 * includeBoundaryEdges is set. Concave edges then clear vertex bits on the triangles touching
 * their endpoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SyroZo.Physics.CollisionShapes
{
    public class IndexedTriangleMeshProcessor
    {
        private Vector3[] vertices;
        private int[] indices;
        private float tolerance = 0.01f;
        private bool includeBoundaryEdges;
        private bool optimizeTriangles;

        /// <summary>
        /// Number of live vertices at the front of vertices while welding; entries past it are
        /// leftovers from shifting.
        /// </summary>
        private int usedVertices;
        private IndexedTriangle[] triangles;

        public IndexedTriangleMeshProcessor(
            Vector3[] vertices,
            int[] indices,
            float tolerance,
            bool includeBoundaryEdges,
            bool optimizeTriangles)
        {
            this.vertices = vertices;
            this.indices = indices;
            this.tolerance = tolerance;
            this.includeBoundaryEdges = includeBoundaryEdges;
            this.optimizeTriangles = optimizeTriangles;
        }

        /// <summary>
        /// Welding has to run first because triangle construction, bounding boxes and edge pairing
        /// all read the remapped indices.
        /// </summary>
        public void Process(
            out Vector3[] vertices,
            out IndexedTriangle[] triangles)
        {
            OptimizeVertices();
            PreProcessTriangles();

            vertices = this.vertices;
            triangles = this.triangles;
        }

        private void OptimizeVertices()
        {
            usedVertices = vertices.Length;
            float sqrTolerance = tolerance * tolerance;
            List<int> duplicateVertices = new List<int>();
            // Each vertex is compared only with later ones, so duplicateVertices[0] is i and the
            // list is ascending; the removal and remapping in WeldDeplicateVertices depend on
            // that. Example with tolerance 0.01: (0,0,0) and (0.005,0,0) are 2.5e-5 apart squared,
            // below 1e-4, and are welded to (0.0025,0,0).
            for (int i = 0; i < usedVertices; i++)
            {
                duplicateVertices.Add(i);
                for (int j = i + 1; j < usedVertices; j++)
                {
                    if (Vector3.DistanceSquared(vertices[i], vertices[j]) < sqrTolerance)
                    {
                        duplicateVertices.Add(j);
                    }
                }

                if (duplicateVertices.Count > 1)
                {
                    WeldDeplicateVertices(duplicateVertices);
                    // Welding shifts later vertices down, so the scan is reset rather than
                    // continued from i.
                    i = 0;
                }

                duplicateVertices.Clear();
            }

            // Drops the leftover tail so the array length equals the number of vertices kept.
            Vector3[] verts = new Vector3[usedVertices];
            for (int i = 0; i < usedVertices; i++)
            {
                verts[i] = vertices[i];
            }
            vertices = verts;
        }

        private void WeldDeplicateVertices(List<int> duplicateVertices)
        {
            if (duplicateVertices.Count <= 1)
                return;

            // Records the position each index pointed at before welding, for the distance check at
            // the end.
            Vector3[] tmpVerts = new Vector3[indices.Length]; //for debug

            for (int i = 0; i < indices.Length; i++)
            {
                tmpVerts[i] = vertices[indices[i]];
            }

            Vector3 weldedPoint = Vector3.Zero;
            foreach (int index in duplicateVertices)
            {
                weldedPoint += vertices[index];
            }
            weldedPoint /= duplicateVertices.Count;
            // The average replaces the lowest index of the group, which stays in place; the other
            // members are removed.
            vertices[duplicateVertices[0]] = weldedPoint;


            // Members are removed from highest to lowest so each shift leaves the positions of
            // smaller duplicates unchanged.
            for (int i = duplicateVertices.Count - 1; i > 0; i--)
            {

                for (int j = duplicateVertices[i]; j < usedVertices - 1; j++)
                {
                    vertices[j] = vertices[j + 1];
                }
                usedVertices--;
            }

            // Remaps each index. An index larger than the j-th duplicate has j removed slots below
            // it and moves down by j; one equal to a removed duplicate maps to the kept one.
            // Example with duplicates [2,5,7]: 9 becomes 7, 6 becomes 5, 5 becomes 2, and 3 stays
            // 3.
            for (int i = 0; i < indices.Length; i++)
            {
                for (int j = duplicateVertices.Count - 1; j > 0; j--)
                {
                    if (indices[i] > duplicateVertices[j])
                    {
                        indices[i] -= j;
                        break;
                    }
                    else if (indices[i] == duplicateVertices[j])
                    {
                        indices[i] = duplicateVertices[0];
                        break;
                    }
                }

                if (indices[i] >= usedVertices)
                {
                    throw new ApplicationException("Index is wrong.");
                }
            }

            // The average can sit up to twice the tolerance away from any member, so a larger
            // shift means an index now points at the wrong vertex.
            float sqrTolerance = 4f * tolerance * tolerance;
            for (int i = 0; i < indices.Length; i++)
            {
                if (Vector3.DistanceSquared(vertices[indices[i]], tmpVerts[i]) > sqrTolerance)
                {
                    throw new ApplicationException("There is a misplaced vertex.");
                }
            }
        }

        private void PreProcessTriangles()
        {
            // Indices are taken in triples, and any remainder beyond a multiple of three is
            // ignored.
            int triangleCount = indices.Length / 3;
            triangles = new IndexedTriangle[triangleCount];

            List<IndexedTriangleEdge> edges = new List<IndexedTriangleEdge>();

            int currentIndex = 0;
            for (int i = 0; i < triangleCount; i++)
            {
                triangles[i] = new IndexedTriangle(
                    indices[currentIndex++],
                    indices[currentIndex++],
                    indices[currentIndex++],
                    GetTriangleBoundingVolume(i),
                    GetTriangleNormal(i));

                // Each edge bit is paired with the corners it joins: Edge0Bit with vertices 0 and
                // 1, Edge1Bit with 0 and 2, and Edge2Bit with 1 and 2.
                edges.Add(new IndexedTriangleEdge(
                    triangles[i],
                    triangles[i].VertexIndices[0],
                    triangles[i].VertexIndices[1],
                    IndexedTriangle.Edge0Bit,
                    IndexedTriangle.Vertex0Bit | IndexedTriangle.Vertex1Bit));

                edges.Add(new IndexedTriangleEdge(
                    triangles[i],
                    triangles[i].VertexIndices[0],
                    triangles[i].VertexIndices[2],
                    IndexedTriangle.Edge1Bit,
                    IndexedTriangle.Vertex0Bit | IndexedTriangle.Vertex2Bit));

                edges.Add(new IndexedTriangleEdge(
                    triangles[i],
                    triangles[i].VertexIndices[1],
                    triangles[i].VertexIndices[2],
                    IndexedTriangle.Edge2Bit,
                    IndexedTriangle.Vertex1Bit | IndexedTriangle.Vertex2Bit));
            }

            SetFeatureBits(edges);
        }

        private void SetFeatureBits(List<IndexedTriangleEdge> edges)
        {
            // After sorting, edges that compare equal sit next to each other and are marked
            // shared, so a shared edge can be classified against edges[i + 1].
            SortEdges(edges);

            int boundaryEdges = 0;
            int sharedEdges = 0;

            for (int i = 0; i < edges.Count; i++)
            {
                if (edges[i].IsShared)
                {
                    sharedEdges++;
                    switch (GetEdgeType(edges[i], edges[i + 1]))
                    {
                        case EdgeType.Convex:
                            // Only the triangle owning the first edge of the pair receives the
                            // bits.
                            edges[i].Triangle.FeatureFlags |=
                                edges[i].EdgeFeatureBit | edges[i].VerticesFeatureBits;
                            break;
                        case EdgeType.Concave:
                            // The concave mark takes effect on triangles only in the second pass
                            // below.
                            edges[i].IsConcave = true;
                            break;
                        case EdgeType.Boundary:
                        case EdgeType.Internal:
                        default:
                            break;
                    }

                    // Skip the next edge, which is identical to this one.
                    while (i + 1 < edges.Count && edges[i] == edges[i + 1])
                        i++;
                }
                else
                {
                    boundaryEdges++;
                    if (this.includeBoundaryEdges)
                    {
                        edges[i].Triangle.FeatureFlags |=
                            edges[i].EdgeFeatureBit | edges[i].VerticesFeatureBits;
                    }
                }
            }


            // This pass runs after all bits are set, so a concave edge clears vertex bits even
            // where a convex or boundary edge set them. Every triangle using either endpoint loses
            // that corner's bit, while edge bits are left alone.
            foreach (IndexedTriangleEdge edge in edges)
            {
                if (edge.IsConcave)
                {
                    foreach (IndexedTriangle triangle in triangles)
                    {
                        if (triangle.VertexIndices[0] == edge.Vertex0Index ||
                            triangle.VertexIndices[0] == edge.Vertex1Index)
                        {
                            triangle.FeatureFlags &= ~IndexedTriangle.Vertex0Bit;
                        }
                        if (triangle.VertexIndices[1] == edge.Vertex0Index ||
                            triangle.VertexIndices[1] == edge.Vertex1Index)
                        {
                            triangle.FeatureFlags &= ~IndexedTriangle.Vertex1Bit;
                        }
                        if (triangle.VertexIndices[2] == edge.Vertex0Index ||
                            triangle.VertexIndices[2] == edge.Vertex1Index)
                        {
                            triangle.FeatureFlags &= ~IndexedTriangle.Vertex2Bit;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves each edge's duplicate directly after it and marks both as shared. The search
        /// starts at i + 1, which is also where the match is placed.
        /// </summary>
        static void SortEdges(List<IndexedTriangleEdge> edges)
        {
            for (int i = 0; i < edges.Count; i++)
            {
                for (int j = i + 1; j < edges.Count; j++)
                {
                    if (edges[i] == edges[j])
                    {
                        edges[i].IsShared = edges[j].IsShared = true;
                        IndexedTriangleEdge temp = edges[j];
                        edges.RemoveAt(j);
                        edges.Insert(i + 1, temp);
                        // Steps past the moved copy; with the outer i++ the scan resumes after the
                        // pair. Example: [A,B,C,A'] becomes [A,A',B,C] and the next outer pass
                        // starts at B.
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// GetEdgeType returns only Internal, Concave or Convex; Boundary is not produced there.
        /// </summary>
        enum EdgeType : int
        {
            Boundary = 0,
            Internal = 1,
            Convex = 2,
            Concave = 3
        }

        /// <summary>
        /// Nearly parallel normals (dot above 0.99) make the edge Internal. Otherwise the offsets
        /// of the two opposite vertices from the edge midpoint are summed. A tiny sum, or one not
        /// pointing against the averaged normals, makes the edge Concave. Example: edge
        /// (-1,0,1)–(1,0,1) with opposite vertices (0,1,0) and (0,-1,0) gives direction (0,0,-2);
        /// upward-tilted normals make the dot negative, so the edge is Convex.
        /// </summary>
        EdgeType GetEdgeType(IndexedTriangleEdge edge1, IndexedTriangleEdge edge2)
        {
            if (Vector3.Dot(edge1.Triangle.Normal, edge2.Triangle.Normal) > 0.99f)
            {
                return EdgeType.Internal;
            }
            Vector3 edgeMidPoint =
                (vertices[edge1.Vertex0Index] + vertices[edge1.Vertex1Index]) / 2f;

            Vector3 edgeExclusiveVertexDirection =
                GetEdgeExclusiveVertex(edge1) + GetEdgeExclusiveVertex(edge2)
                    - 2f * edgeMidPoint;

            if (edgeExclusiveVertexDirection.LengthSquared() < 0.01f)
            {
                return EdgeType.Concave;
            }

            Vector3 triangleNormalsAverage =
                edge1.Triangle.Normal + edge2.Triangle.Normal;
            if (Vector3.Dot(Vector3.Normalize(triangleNormalsAverage),
                Vector3.Normalize(edgeExclusiveVertexDirection)) > -0.01f)
            {
                return EdgeType.Concave;
            }


            return EdgeType.Convex;
        }

        /// <summary>
        /// Returns the triangle's corner that is not on the edge; if corners 0 and 1 are both on
        /// the edge, corner 2 is returned without a check.
        /// </summary>
        Vector3 GetEdgeExclusiveVertex(IndexedTriangleEdge edge)
        {
            if (edge.Triangle.VertexIndices[0] != edge.Vertex0Index &&
                edge.Triangle.VertexIndices[0] != edge.Vertex1Index)
            {
                return vertices[edge.Triangle.VertexIndices[0]];
            }
            else if (edge.Triangle.VertexIndices[1] != edge.Vertex0Index &&
                edge.Triangle.VertexIndices[1] != edge.Vertex1Index)
            {
                return vertices[edge.Triangle.VertexIndices[1]];
            }
            else
            {
                return vertices[edge.Triangle.VertexIndices[2]];
            }
        }

        /// <summary>
        /// Axis-aligned box around the triangle's three corners, read through the remapped indices.
        /// </summary>
        private BoundingBox GetTriangleBoundingVolume(int triangleIndex)
        {
            Vector3[] triangle = new Vector3[3];
            triangle[0] = vertices[indices[triangleIndex * 3]];
            triangle[1] = vertices[indices[triangleIndex * 3 + 1]];
            triangle[2] = vertices[indices[triangleIndex * 3 + 2]];

            return BoundingBox.CreateFromPoints(triangle);
        }

        /// <summary>
        /// Normalised cross product of (v2 − v0) and (v1 − v0), so the normal's direction depends
        /// on the winding of the index triple; both tests in GetEdgeType use it.
        /// </summary>
        private Vector3 GetTriangleNormal(int triangleIndex)
        {
            Vector3[] triangle = new Vector3[3];
            triangle[0] = vertices[indices[triangleIndex * 3]];
            triangle[1] = vertices[indices[triangleIndex * 3 + 1]];
            triangle[2] = vertices[indices[triangleIndex * 3 + 2]];

            return Vector3.Normalize(
                Vector3.Cross(
                triangle[2] - triangle[0], 
                triangle[1] - triangle[0]));
        }

    }
}
