using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// A ray can be occluded by an octree for ray-object intersections.
    /// </summary>
    public class OctreeRayOccluder : IRayOccluder
    {
        private OctreeNode root;
        private IObject3D owner;

        /// <summary>
        /// Initialize.
        /// </summary>
        public OctreeRayOccluder(List<Triangle> triangles,
            int minimumPolyPerNode, int maximumDepth, IObject3D owner)
        {
            this.owner = owner;
            // The tree is built once in the owner's local space. Later changes to the triangle
            // list are not reflected.
            this.root = new OctreeNode(triangles, minimumPolyPerNode, maximumDepth);
        }

        /// <see cref="IRayOccluder.Owner"/>
        public IObject3D Owner
        {
            get { return this.owner; }
            set { this.owner = value; }
        }

        #region OctreeNode class
        internal class OctreeNode
        {
            private readonly int depth;
            private List<Triangle> triangles;
            private BoundingBox boundingBox;

            /// <summary>
            /// Child nodes are either 8 or null. They can not be empty.
            /// </summary>
            private OctreeNode[] children = new OctreeNode[8];
            private bool calculateBoundingBox = false;

            public OctreeNode(List<Triangle> triangles,
                int minimumPolyPerNode, int maximumDepth)
            {
                this.calculateBoundingBox = true;
                this.ConstructOctree(triangles, minimumPolyPerNode, maximumDepth);
            }

            /// <summary>
            /// Early-out test: returns at the first hit found, which may not be the nearest.
            /// </summary>
            public bool Intersects(SyroZo.Utilities.Core.LimitedRay ray,
                Vector3 rayStart,
                Vector3 rayNormal,
                Vector3 rayVector,
                BoundingBox rayBoundingBox,
                int cullFactor)
            {
                // A ray that misses this node's box cannot hit any triangle in it or in its
                // children, because children lie inside the parent's box.
                if (!ray.Intersects(this.boundingBox))
                    return false;

                Vector3? position;

                // First check triangles contained in this node. Then child nodes.
                foreach (Triangle triangle in this.triangles)
                {
                    // Cheap box rejection of a triangle before the exact test.
                    if (triangle.IsCompletelyOutsideFast(ref rayBoundingBox))
                        continue;

                    // cullFactor flips the facing test under a mirroring transform. As in the
                    // nearest-hit overload, triangles whose normal points against the ray are skipped.
                    if (Vector3.Dot(triangle.Normal, rayNormal) * cullFactor < 0 ||
                            !triangle.Intersects(rayStart, rayVector, out position))
                        continue;

                    return true;
                }

                foreach (OctreeNode child in this.children)
                {
                    if (child == null)
                        continue;
                    if (child.Intersects(ray, rayStart, rayNormal, rayVector, rayBoundingBox, cullFactor))
                        return true;
                }

                return false;
            }

            /// <summary>
            /// Nearest-hit test: searches this node and all children and keeps the closest position
            /// to rayStart in local space.
            /// </summary>
            public bool Intersects(SyroZo.Utilities.Core.LimitedRay ray,
                Vector3 rayStart,
                Vector3 rayNormal,
                Vector3 rayVector,
                BoundingBox rayBoundingBox,
                out Vector3? intersectionPosition,
                out Vector3? intersectionNormal,
                int cullFactor)
            {
                intersectionPosition = null;
                intersectionNormal = null;

                if (!ray.Intersects(this.boundingBox))
                    return false;

                Vector3? localPosition;
                
                // Distance between ray origin and intersection.
                float intersectionDistance = float.MaxValue;
                Vector3 normal; float newIntersectionDistance;

                // First check triangles contained in this node.
                foreach (Triangle triangle in this.triangles)
                {
                    if (triangle.IsCompletelyOutsideFast(ref rayBoundingBox))
                        continue;

                    normal = triangle.Normal;

                    // This overload uses the same sign (< 0) as the early-out overload, so
                    // the two reject the same-facing triangles.
                    if (Vector3.Dot(normal, rayNormal) * cullFactor < 0 ||
                            !triangle.Intersects(rayStart, rayVector, out localPosition))
                        continue;

                    newIntersectionDistance = Vector3.Distance(rayStart, (Vector3)localPosition);

                    // This is the closest triangle we've encountered so far. Save it.
                    if (newIntersectionDistance < intersectionDistance)
                    {
                        intersectionPosition = localPosition;
                        intersectionNormal = normal;
                        intersectionDistance = newIntersectionDistance;
                    }
                }

                // Then check child nodes.
                Vector3? childIntPosition;
                Vector3? childIntNormal;
                foreach (OctreeNode child in this.children)
                {
                    if (child == null)
                        continue;
                    if (child.Intersects(ray, rayStart, rayNormal, rayVector, rayBoundingBox,
                                            out childIntPosition, out childIntNormal,
                                            cullFactor))
                    {
                        // childIntPosition is non-null here because the child returned true only
                        // when it had a position.
                        newIntersectionDistance = Vector3.Distance(rayStart, (Vector3)childIntPosition);

                        // This is the closest triangle we've encountered so far. Save it.
                        if (newIntersectionDistance < intersectionDistance)
                        {
                            intersectionPosition = childIntPosition;
                            intersectionNormal = childIntNormal;
                            intersectionDistance = newIntersectionDistance;
                        }
                    }
                }
                // A hit exists exactly when some candidate was stored, since every store sets a
                // value.
                return intersectionPosition.HasValue;
            }

            private OctreeNode(List<Triangle> triangles,
                    int minimumPolyPerNode, int maximumDepth, int depth,
                    BoundingBox boundingBox)
            {
                this.depth = depth;
                this.boundingBox = boundingBox;
                this.calculateBoundingBox = false;

                this.ConstructOctree(triangles, minimumPolyPerNode, maximumDepth);
            }

            // Construct the octree from the given triangle list.
            private void ConstructOctree(List<Triangle> triangles,
                    int minimumPolyPerNode, int maximumDepth)
            {
                // An empty list leaves triangles null, which would fail in Intersects. Only the
                // root can get here, because children are created only for non-empty lists.
                if (triangles.Count == 0)
                    // There's no point in creating an empty node.
                    return;

                if (this.calculateBoundingBox)
                {
                    // The box is seeded with a real vertex so it does not spuriously include the
                    // origin.
                    this.boundingBox.Min = triangles[0].PointA;
                    this.boundingBox.Max = triangles[0].PointA;
                    
                    // We are constructing a bounding box ourselves,
                    // because the shape collecters don't calculate
                    // a bounding box.
                    foreach (Triangle triangle in triangles)
                    {
                        BoundingBoxExtension.GrowToContain(ref this.boundingBox, triangle.PointA);
                        BoundingBoxExtension.GrowToContain(ref this.boundingBox, triangle.PointB);
                        BoundingBoxExtension.GrowToContain(ref this.boundingBox, triangle.PointC);
                    }
                }

                // If current node is sufficient, finish constructing.
                if (triangles.Count <= minimumPolyPerNode || this.depth >= maximumDepth
                            || BoundingBoxExtension.IsEmpty(ref this.boundingBox))
                {
                    this.triangles = triangles;
                    return;
                }

                Vector3 center = (this.boundingBox.Min + this.boundingBox.Max) / 2;

                // Get corners. Each child node's bounding box has one of these as
                // it's base.
                Vector3[] corners = new Vector3[8];
                this.boundingBox.GetCorners(corners);

                BoundingBox[] childBoundingBoxes = new BoundingBox[this.children.Length];
                for (int i = 0; i < this.children.Length; i++)
                {
                    // Each child box spans from the center to one corner, so the 8 boxes tile the
                    // parent. Children therefore line up with the GetCorners order.
                    childBoundingBoxes[i] = new BoundingBox(center, center);
                    BoundingBoxExtension.GrowToContain(ref childBoundingBoxes[i], corners[i]);
                }

                // Last list is for dividing triangles into separate boxes.
                List<Triangle>[] divideLists = new List<Triangle>[9];
                for (int i = 0; i < 9; i++)
                {
                    divideLists[i] = new List<Triangle>();
                }
                
                // Each triangle will be attached to one of child nodes depending
                // on their position.
                int i2;
                foreach (Triangle triangle in triangles)
                {
                    // The first box that fully contains the triangle wins. Triangles on a shared
                    // face go to the lowest index.
                    for (i2 = 0; i2 < 8; i2++)
                    {
                        // If it's outside current bounding box, it doesn't belong here.
                        if (triangle.IsCompletelyInsideBox(childBoundingBoxes[i2]))
                        {
                            // Triangle is inside box no. i2. Assign it and break.
                            divideLists[i2].Add(triangle);
                            break;
                        }
                    }
                    // If there are no nodes where this triangle belongs, save it for current node.
                    if (i2 == 8)
                        divideLists[8].Add(triangle);
                }

                for (i2 = 0; i2 < this.children.Length; i2++)
                {
                    if (divideLists[i2].Count > 0)
                    {
                        // If there are some triangles that must be placed in child nodes.
                        this.children[i2] = new OctreeNode(divideLists[i2],
                            minimumPolyPerNode, maximumDepth,
                            this.depth + 1, childBoundingBoxes[i2]);
                    }
                }

                // Straddling triangles stay in this node, so inner nodes can also hold triangles.
                this.triangles = divideLists[8];
            }
        }
        #endregion

        #region IRayOccluder Members

        /// <see cref="IRayOccluder.Intersects(LimitedRay)"/>
        public bool Intersects(SyroZo.Utilities.Core.LimitedRay ray)
        {
            // A world-space bounds test lets us skip the matrix inversion on a miss.
            if (!this.owner.BoundingVolume.Intersects(ray))
                return false;

            LimitedRay localRay =
                SyroZo.Utilities.Core.LimitedRay.GetNewInstance(ray.Start, ray.End);
            // The ray is moved into the owner's local space so the tree, built from local
            // triangles, needs no rebuild when the owner moves.
            localRay.Transform(Matrix.Invert(((IPositioned3D)this.owner).WorldTransformation));
            BoundingBox localRayBox = localRay.BoundingBox;
            Vector3 localRayNormal = localRay.Normal;
            Vector3 localRayStart = localRay.Start;
            Vector3 localRayVector = localRay.Vector;
            // A mirroring world transform flips the triangle winding, so the facing test must flip
            // too.
            int cullFactor = MatrixExtension.HasNegativeScale(((IPositioned3D)this.owner).WorldTransformation) ? -1 : 1;
            return this.root.Intersects(localRay,
                localRayStart, localRayNormal, localRayVector, localRayBox, cullFactor);
        }

        /// <see cref="IRayOccluder.Intersects(LimitedRay,out Vector3?,out Vector3?)"/>
        public bool Intersects(SyroZo.Utilities.Core.LimitedRay ray,
            out Vector3? intersectionPosition,
            out Vector3? intersectionNormal)
        {
            intersectionPosition = null;
            intersectionNormal = null;

            if (!this.owner.BoundingVolume.Intersects(ray))
                return false;

            LimitedRay localRay =
                SyroZo.Utilities.Core.LimitedRay.GetNewInstance(ray.Start, ray.End);
            localRay.Transform(Matrix.Invert(((IPositioned3D)this.owner).WorldTransformation));
            BoundingBox localRayBox = localRay.BoundingBox;
            Vector3 localRayNormal = localRay.Normal;
            Vector3 localRayStart = localRay.Start;
            Vector3 localRayVector = localRay.Vector;
            Vector3? localIntPos;
            Vector3? localIntNormal;

            int cullFactor = MatrixExtension.HasNegativeScale(((IPositioned3D)this.owner).WorldTransformation) ? -1 : 1;

            if (this.root.Intersects(localRay,
                localRayStart, localRayNormal, localRayVector, localRayBox,
                out localIntPos, out localIntNormal, cullFactor))
            {
                // The local hit is mapped back to world space. Because TransformNormal uses the
                // matrix directly, normals are exact only without non-uniform scale.
                intersectionPosition = Vector3.Transform(localIntPos.Value, ((IPositioned3D)owner).WorldTransformation);
                intersectionNormal = Vector3.TransformNormal(localIntNormal.Value, ((IPositioned3D)owner).WorldTransformation);
                return true;
            }
            return false;
        }

        #endregion
    }
}
