/*
 * Represents a triangle mesh in local coordinates for collision and ray casting. Both public
 * constructors end with vertex and triangle arrays, a local bounding box and an octree over the
 * triangles. Ray queries ask the octree for candidate triangles, cull them by facing according to
 * CullMode, and keep the closest hit. GetBoundingVolume transforms the local box only when the
 * base class reports it stale, and caches the result between updates.
 */
#region Using directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using SyroZo.Physics.CollisionAlgorithms;
using SyroZo.Physics.RayCasting;

#endregion

namespace SyroZo.Physics.CollisionShapes
{
    public class IndexedTriangleMeshCollisionShape : CollisionShape, ITriangleRayOccluder
    {
        #region Fields

        private Vector3[] vertices;
        private BoundingBox boundingVolume;
        private IndexedTriangle[] triangles;
        private OctreeNode<IndexedTriangle> octreeRootNode;
        /// <summary>
        /// Scratch list reused by every ray query to avoid allocating; it is cleared at the start
        /// of each query. Clone doesn't assign it, so each clone gets its own from this
        /// initializer.
        /// </summary>
        private List<IndexedTriangle> objectsIntersected = new List<IndexedTriangle>();
        /// <summary>
        /// World-space box from the last GetBoundingVolume call that found
        /// BoundingVolumeNeedsUpdate set; it is returned unchanged until the base class flags it
        /// again.
        /// </summary>
        private BoundingBox cachedBoundingVolume;
        /// <summary>
        /// The default skips triangles whose normal points along the ray; see CullFactor.
        /// </summary>
        private CullMode cullMode = CullMode.CullCounterClockwiseFace;
        #endregion

        #region Construction

        /// <summary>
        /// Uses the arrays as given, so triangles must index into vertices and carry their own
        /// normals; ray tests read t.Normal and vertices[t.VertexIndices[n]] directly.
        /// </summary>
        public IndexedTriangleMeshCollisionShape(Vector3[] vertices, IndexedTriangle[] triangles)
        {
            this.vertices = vertices;
            this.triangles = triangles;
            boundingVolume = BoundingBox.CreateFromPoints(this.vertices);
            octreeRootNode = new OctreeNode<IndexedTriangle>(triangles, boundingVolume, 10, 3);
        }

        /// <summary>
        /// Turns a raw index list into IndexedTriangle entries via IndexedTriangleMeshProcessor,
        /// which also fills this.vertices. The bounding box is then taken from the processed
        /// vertices, not the input ones.
        /// </summary>
        public IndexedTriangleMeshCollisionShape(Vector3[] vertices, int[] indices)
        {
            IndexedTriangleMeshProcessor triangleProcessor = new IndexedTriangleMeshProcessor(vertices, indices, 0.001f, false, true);
            triangleProcessor.Process(out this.vertices, out triangles);
            boundingVolume = BoundingBox.CreateFromPoints(this.vertices);
            octreeRootNode = new OctreeNode<IndexedTriangle>(triangles, boundingVolume, 10, 8);
        }

        private IndexedTriangleMeshCollisionShape()
        {

        }

        #endregion

        #region Overridden CollisionShape methods

        /// <summary>
        /// See <see cref="CollisionShape.GetBoundingVolume"/>
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public override BoundingBox GetBoundingVolume(Matrix transform)
        {
            // The transform is applied only when the base flag says it is needed, so a call with a
            // different matrix while the flag is clear returns the previous box.
            if (BoundingVolumeNeedsUpdate)
            {
                cachedBoundingVolume = boundingVolume.Transform(transform);
                SignalBoundingVolumeUpdated();
            }
            return cachedBoundingVolume;
        }

        /// <summary>
        /// <see cref="CollisionShape.Id"/>
        /// </summary>
        public override CollisionShapeId Id
        {
            get { return CollisionShapeId.IndexedTriMesh; }
        }

        #endregion

        #region Overridden CollisionShape methods

        /// <summary>
        /// Calculate the inverse of the tensor of inertia from the given mass
        /// </summary>
        /// <param name="mass"></param>
        /// <returns></returns>
        protected override Matrix CalculateInverseInertiaTensor(float mass)
        {
            return new Matrix();
        }

        #endregion

        #region ITriangleRayOccluder Members

        /// <summary>
        /// <see cref="ITriangleRayOccluder.Triangles"/>
        /// </summary>
        public IList<IndexedTriangle> Triangles
        {
            get { return triangles; }
        }

        /// <summary>
        /// <see cref="ITriangleRayOccluder.Vertices"/>
        /// </summary>
        public IList<Vector3> Vertices
        {
            get { return vertices; }
        }

        /// <summary>
        /// <see cref="ITriangleRayOccluder.GetTrianglesInBoudingVolume"/>
        /// </summary>
        /// <param name="boundingVolume"></param>
        /// <param name="triangleCache"></param>
        public void GetTrianglesInBoudingVolume(BoundingBox boundingVolume, List<IndexedTriangle> triangleCache)
        {
            // Candidates come from the octree rather than a scan of all triangles, and they go
            // into the list the caller supplies.
            octreeRootNode.GetObjectsInBoundingVolume(boundingVolume, triangleCache);
        }

        #endregion

        /// <summary>
        /// The private constructor skips octree building. The vertex and triangle arrays are
        /// assigned by reference, so the clone and this shape share them.
        /// </summary>
        public override CollisionShape Clone()
        {
            IndexedTriangleMeshCollisionShape shape = new IndexedTriangleMeshCollisionShape();
            shape.boundingVolume = boundingVolume;
            shape.cachedBoundingVolume = cachedBoundingVolume;
            shape.cullMode = cullMode;
            shape.octreeRootNode = octreeRootNode;
            shape.triangles = triangles;
            shape.vertices = vertices;
            return shape;
        }

        public bool Intersects(LimitedRay ray)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Works in the mesh's local space: neither the ray nor the result is transformed, and the
        /// returned normal is the triangle's stored normal.
        /// </summary>
        public bool Intersects(LimitedRay ray, out Nullable<Vector3> intersectionPosition, out Nullable<Vector3> intersectionNormal)
        {
            Vector3 ip = new Vector3();
            Vector3 normal = new Vector3();
            float minDistance = float.MaxValue;
            BoundingBox rayBoundingBox = ray.BoundingBox;
            Nullable<Vector3> newIntersectionPosition = null;
            bool intersectionFound = false;

            Vector3 v1;
            Vector3 v2;
            Vector3 v3;
            // 1, 0 or −1 taken from CullMode, then multiplied into the facing test below.
            int cullModifier = CullFactor;

            objectsIntersected.Clear();
            // The octree narrows the set to triangles near the ray before the exact test runs.
            octreeRootNode.GetObjectsIntersectWithRay(ray, objectsIntersected);
            for (int i = 0; i < objectsIntersected.Count; i++)
            {
                IndexedTriangle t = objectsIntersected[i];
                
                // With CullCounterClockwiseFace (factor 1), a triangle is skipped when its normal
                // points along the ray. Ray normal (0,0,−1) and triangle normal (0,0,1) give −1,
                // so that triangle is kept. Factor 0 from CullMode.None makes the product 0, so
                // nothing is skipped.
                if (Vector3.Dot(ray.Normal, t.Normal) * cullModifier > 0)
                {
                    continue;
                }
                v1 = vertices[t.VertexIndices[0]];
                v2 = vertices[t.VertexIndices[1]];
                v3 = vertices[t.VertexIndices[2]];
                if (!CollisionHelper.GetRayTriangleIntersection(v1, v2, v3, t.Normal, ray.Start, ray.Vector, out newIntersectionPosition))
                {
                    continue;
                }
                // Squared distance keeps the same ordering as real distance without a square root,
                // which is all the nearest-hit search needs.
                float distToIntersection = Vector3.DistanceSquared(ray.Start, newIntersectionPosition.Value);
                // On equal distances the earlier triangle is kept.
                if (distToIntersection >= minDistance)
                {
                    continue;
                }
                minDistance = distToIntersection;
                ip = newIntersectionPosition.Value;
                normal = t.Normal;
                intersectionFound = true;
            }
            if (intersectionFound)
            {
                intersectionPosition = ip;
                intersectionNormal = normal;
                return true;
            }
            intersectionPosition = null;
            intersectionNormal = null;
            return false;
        }

        public CullMode CullMode
        {
            get { return cullMode; }
            set { cullMode = value; }
        }

        /// <summary>
        /// Maps the cull mode onto a sign for the facing test; any other CullMode value throws
        /// ApplicationException.
        /// </summary>
        private int CullFactor
        {
            get
            {
                switch (cullMode)
                {
                    case CullMode.None:
                        return 0;
                    case CullMode.CullClockwiseFace:
                        return -1;
                    case CullMode.CullCounterClockwiseFace:
                        return 1;
                }
                throw new ApplicationException("Invalid CullMode: " + cullMode);
            }
        }
    }
}
