/*
 * Builds a spatial tree over volume shapes so that box and ray queries can skip whole regions. The
 * constructor stores the node's box and its remaining depth. ConstructOctree then sorts objects
 * into child boxes chosen by GetChildrenBoundingBoxes, keeps at this node the objects that fit
 * wholly in no child, and recurses into the children with one less depth. The cut pattern follows
 * the box's proportions, so long or flat boxes are cut into slabs or grids rather than octants.
 * Both public queries walk the same tree, skip subtrees whose node box is missed, and append
 * matches to a list the caller owns without clearing it.
 */
using SyroZo.Utilities;
using SyroZo.Utilities.Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace SyroZo.Physics.CollisionShapes
{
    /// <summary>
    /// Each node holds the objects that fit in none of its children, and each input object ends up
    /// in exactly one node. A box query therefore reports an object at most once, unless that
    /// object was passed in more than once.
    /// </summary>
    internal class OctreeNode<T> where T : IVolumeShape
    {
        /// <summary>
        /// Levels still allowed below this node. The root receives maximumDepth and each child one
        /// less, so a node with depth 0 is always a leaf.
        /// </summary>
        private int depth;
        /// <summary>
        /// There are eight slots whatever the cut pattern. A slot stays null when no object went to
        /// that child box, and both queries skip null slots.
        /// </summary>
        private OctreeNode<T>[] children = new OctreeNode<T>[8];
        /// <summary>
        /// For a leaf this is the input list itself, held by reference rather than copied. For a
        /// split node it holds the objects that straddle child boundaries.
        /// </summary>
        private IList<T> objects;
        /// <summary>
        /// The region this node covers. Queries use it to skip the subtree, and splitting divides
        /// it into the child boxes.
        /// </summary>
        private BoundingBox boundingVolume;


        /// <summary>
        /// depth and boundingVolume must be assigned before ConstructOctree runs, because it reads
        /// both to decide whether to split and how.
        /// </summary>
        public OctreeNode(IList<T> objects, BoundingBox boundingVolume, int minimumObjectPerNode, int maximumDepth)
        {
            this.depth = maximumDepth;
            this.boundingVolume = boundingVolume;
            ConstructOctree(objects, minimumObjectPerNode, maximumDepth);
        }
        
        /// <summary>
        /// Results are appended to cache, so a caller that reuses the list across queries must
        /// clear it first.
        /// </summary>
        public void GetObjectsInBoundingVolume(BoundingBox boundingVolume, List<T> cache)
        {
            AddObjectsInBoundingVolume(boundingVolume, cache);
        }
        /// <summary>
        /// Appends like the box query does. The results are candidates found by box overlap, not
        /// exact ray hits.
        /// </summary>
        public void GetObjectsIntersectWithRay(LimitedRay ray, List<T> objectsIntersected)
        {
            AddObjectsIntersectWithRay(ray, objectsIntersected);
        }


        #region Private Methods
        /// <summary>
        /// Adds all objects that intersect with a bounding volume to a list.
        /// </summary>
        /// <param name="boundingVolume">The queried bounding volume.</param>
        /// <param name="objectsInBoundingVolume">Receives all objects that intersect with the bounding volume.</param>
        private void AddObjectsInBoundingVolume(BoundingBox boundingVolume, List<T> objectsInBoundingVolume)
        {
            // If the query misses this node's box, nothing below it is visited. This works because
            // a child only receives objects that its box contains entirely.
            if (!boundingVolume.Intersects(this.boundingVolume))
            {
                return;
            }
            // Each object kept here is tested against its own box, because no single child box
            // bounds these objects.
            for (int i = 0; i < objects.Count; i++)
            {
                if (boundingVolume.Intersects(objects[i].BoundingVolume))
                {
                    objectsInBoundingVolume.Add(objects[i]);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                if (children[i] != null)
                {
                    children[i].AddObjectsInBoundingVolume(boundingVolume, objectsInBoundingVolume);
                }
            }
        }
        private void AddObjectsIntersectWithRay(LimitedRay ray, List<T> objectsIntersected)
        {
            // The ray must reach this node's box for anything stored here or below to be
            // considered.
            if (!ray.Intersects(boundingVolume))
            {
                return;
            }
            // Objects are tested only for overlap with the box that ray.BoundingBox returns, not
            // against the ray itself, so callers may need an exact ray test afterwards.
            BoundingBox boundingBox = ray.BoundingBox;
            for (int i = 0; i < objects.Count; i++)
            {
                if (boundingBox.Intersects(objects[i].BoundingVolume))
                {
                    objectsIntersected.Add(objects[i]);
                }
            }
            for (int i = 0; i < 8; i++)
            {
                if (children[i] != null)
                {
                    children[i].AddObjectsIntersectWithRay(ray, objectsIntersected);
                }
            }
        }
        private void ConstructOctree(IList<T> objects, int minimumObjectPerNode, int maximumDepth)
        {
            // An empty input becomes a leaf holding that empty list, before any attempt to cut the
            // box.
            if (objects.Count == 0)
            {
                this.objects = objects;
                return;
            }
            ///<remarks>
            /// Check if all conditions are okay to be a leaf node. 
            /// So stop splitting and return.
            /// </remarks>
            if (objects.Count <= minimumObjectPerNode || depth <= 0)
            {
                this.objects = objects;
                return;
            }
            // Reached only when a split is needed. GetChildrenBoundingBoxes throws if this node's
            // box has no extent on any axis.
            BoundingBox[] childrenVolumes = GetChildrenBoundingBoxes(boundingVolume);
            // Bins 0 to 7 match the child boxes by index, and bin 8 collects the objects that stay
            // at this node.
            List<T>[] splittedObjects = new List<T>[9];
            for (int i = 0; i < 9; i++)
            {
                splittedObjects[i] = new List<T>();
            }
            ///<remarks>
            /// Add all objects to their respective bins.
            /// If they don't fit in any of the child bins, then they are parent's bin.
            /// </remarks>
            for (int i = 0; i < objects.Count; i++)
            {
                int j = 0;
                for (; j < 8; j++)
                {
                    // An object goes to the first child, by index, whose box contains it
                    // completely. Child boxes are widened by float.Epsilon, so when two of them
                    // qualify, the lower index wins.
                    if (childrenVolumes[j].Contains(objects[i].BoundingVolume) == ContainmentType.Contains)
                    {
                        splittedObjects[j].Add(objects[i]);
                        break;
                    }
                }
                // j reaches 8 only when the loop ended without a break, which means no child box
                // contained the object.
                if (j == 8)
                {
                    // The object does not fit in any child volume. Put it in the node's bin.
                    splittedObjects[8].Add(objects[i]);
                }
            }
            ///<remarks>
            /// Call recursively On all children.
            /// </remarks>
            for (int i = 0; i < 8; i++)
            {
                // An empty bin creates no child node, so that slot stays null.
                if (splittedObjects[i].Count > 0)
                {
                    // Each child gets one less depth than this node, which eventually forces
                    // leaves.
                    children[i] = new OctreeNode<T>(splittedObjects[i], childrenVolumes[i],
                                            minimumObjectPerNode, maximumDepth - 1);
                }
            }

            // Assign the node's bin to the node's prop itself.
            this.objects = splittedObjects[8];
        }

        /// <summary>
        /// Every cut pattern yields 8 boxes, because the grid counts always multiply to 8 (8x1x1,
        /// 2x4x1, 2x1x4, 1x2x4, or octants). This matches the eight child slots and the eight bins.
        /// </summary>
        private BoundingBox[] GetChildrenBoundingBoxes(BoundingBox boundingVolume)
        {

            BoundingBox[] childrenBoundingVolume;

            OctreeNodeDistribution preferredDistribution = GetPreferredDistribution(ref boundingVolume);
            switch(preferredDistribution)
            {
                case OctreeNodeDistribution.None:
                    throw new ApplicationException("The object's bounding volume is too small.");
                
                case OctreeNodeDistribution.X:
                    // Cuts the box into eight slabs along X, for a box much longer in X than
                    // across.
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 8, 1, 1);
                    break;
                
                case OctreeNodeDistribution.Y:
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 1, 8, 1);
                    break;
                
                case OctreeNodeDistribution.Z:
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 1, 1, 8);
                    break;

                case OctreeNodeDistribution.XY:
                    // Cuts a grid of 2 along X by 4 along Y, for a box that is thin in Z. The XZ
                    // and YZ cases below use the same 2-by-4 pattern.
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 2, 4, 1);
                    break;
                
                case OctreeNodeDistribution.XZ:
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 2, 1, 4);
                    break;

                case OctreeNodeDistribution.YZ:
                    childrenBoundingVolume = SplitBoundingBox(boundingVolume, 1, 2, 4);
                    break;
                
                case OctreeNodeDistribution.XYZ:
                    // Octants: each child starts as a zero-size box at the centre and is grown
                    // with GrowToContain toward corner i, giving one child per corner of the node
                    // box.
                    Vector3[] corners = new Vector3[8];
                    boundingVolume.GetCorners(corners);
                    Vector3 mid = (boundingVolume.Min + boundingVolume.Max) / 2;
                    childrenBoundingVolume = new BoundingBox[8];
                    for (int i = 0; i < 8; i++)
                    {
                        childrenBoundingVolume[i] = new BoundingBox(mid, mid);
                        BoundingBoxExtension.GrowToContain(ref childrenBoundingVolume[i], corners[i]);
                    }
                    break;
                default :
                    // No listed enum value reaches this branch, so any new value needs its own
                    // case above.
                    throw new ApplicationException();
            }
            return childrenBoundingVolume;
        }

        /// <summary>
        /// Chooses a cut from the box's proportions. It tests for a long single axis (X, Y, Z)
        /// first, then for flat boxes (XY, XZ, YZ), and falls back to octants. Extents 10x1x1 give
        /// 10/√2 ≈ 7.07 ≥ 4, so X. Extents 4x4x1 fail the single-axis tests, but √32/1 ≈ 5.66 ≥ 4,
        /// so XY. Extents 2x2x2 pass no ratio test (YZ would need 2.83 ≥ 8), so XYZ.
        /// </summary>
        private OctreeNodeDistribution GetPreferredDistribution(ref BoundingBox boundingVolume)
        {
            Vector3 diff = (boundingVolume.Max - boundingVolume.Min).Abs();
            float XYLength = (float)System.Math.Sqrt(diff.X * diff.X + diff.Y * diff.Y);
            float XZLength = (float)System.Math.Sqrt(diff.X * diff.X + diff.Z * diff.Z);
            float YZLength = (float)System.Math.Sqrt(diff.Y * diff.Y + diff.Z * diff.Z);
            float XYZLength = diff.Length();
            
            // A box with no extent on any axis cannot be cut, and the caller throws for this
            // result.
            if (diff.X <= float.Epsilon && diff.Y <= float.Epsilon && diff.Z <= float.Epsilon)
            {
                return OctreeNodeDistribution.None;
            }
            // Each epsilon test comes before the ratio test that divides by the same extents, so
            // no ratio below divides by zero.
            if (diff.Y <= float.Epsilon && diff.Z <= float.Epsilon)
            {
                return OctreeNodeDistribution.X;
            }
            if (diff.X / YZLength >= 4)
            {
                return OctreeNodeDistribution.X;
            }
            if (diff.X <= float.Epsilon && diff.Z <= float.Epsilon)
            {
                return OctreeNodeDistribution.Y;
            }
            if (diff.Y / XZLength >= 4)
            {
                return OctreeNodeDistribution.Y;
            }
            if (diff.X <= float.Epsilon && diff.Y <= float.Epsilon)
            {
                return OctreeNodeDistribution.Z;
            }
            if (diff.Z / XYLength >= 4)
            {
                return OctreeNodeDistribution.Z;
            }
            if (diff.Z <= float.Epsilon)
            {
                return OctreeNodeDistribution.XY;
            }
            if (XYLength / diff.Z >= 4)
            {
                return OctreeNodeDistribution.XY;
            }
            if (diff.Y <= float.Epsilon)
            {
                return OctreeNodeDistribution.XZ;
            }
            if (XZLength / diff.Y >= 4)
            {
                return OctreeNodeDistribution.XZ;
            }
            if (diff.X <= float.Epsilon)
            {
                return OctreeNodeDistribution.YZ;
            }
            // The YZ case needs a ratio of 8, not 4 as in the other flat cases, before it cuts a
            // 1-by-2-by-4 grid.
            if (YZLength / diff.X >= 8)
            {
                return OctreeNodeDistribution.YZ;
            }
            return OctreeNodeDistribution.XYZ;
        }
        
        /// <summary>
        /// Cuts the box into an xCuts by yCuts by zCuts grid of equal cells, with X outermost and Z
        /// innermost, so index = (i*yCuts + j)*zCuts + k. Each cell is widened by float.Epsilon on
        /// every side. Example: an X extent of 0 to 8 with 8 cuts gives cell i=3 spanning about 3
        /// to 4.
        /// </summary>
        private static BoundingBox[] SplitBoundingBox(BoundingBox boudningBox, int xCuts, int yCuts, int zCuts)
        {
            BoundingBox[] boundingBoxes = new BoundingBox[xCuts * yCuts * zCuts];
            Vector3 dimensions = (boudningBox.Max - boudningBox.Min).Abs();
            int index = 0;
            for (int i = 0; i < xCuts; i++)
            {
                for (int j = 0; j < yCuts; j++)
                {
                    for (int k = 0; k < zCuts; k++)
                    {
                        BoundingBox boundingBox = new BoundingBox();
                        boundingBox.Min.X = boudningBox.Min.X + i / (float)xCuts * dimensions.X - float.Epsilon;
                        boundingBox.Min.Y = boudningBox.Min.Y + j / (float)yCuts * dimensions.Y - float.Epsilon;
                        boundingBox.Min.Z = boudningBox.Min.Z + k / (float)zCuts * dimensions.Z - float.Epsilon;
                        boundingBox.Max.X = boudningBox.Min.X + (i + 1.0f) / xCuts * dimensions.X + float.Epsilon;
                        boundingBox.Max.Y = boudningBox.Min.Y + (j + 1.0f) / yCuts * dimensions.Y + float.Epsilon;
                        boundingBox.Max.Z = boudningBox.Min.Z + (k + 1.0f) / zCuts * dimensions.Z + float.Epsilon;
                        boundingBoxes[index] = boundingBox;
                        index++;
                    }
                }
            }
            return boundingBoxes;
        }
        /// <summary>
        /// Names which axes a cut divides. None marks a box too small to cut on any axis.
        /// </summary>
        enum OctreeNodeDistribution
        {
            None,
            X,
            Y,
            Z,
            XY,
            XZ,
            YZ,
            XYZ
        }

        #endregion
    }
}
