/*
 * Lets a list of local-space triangles owned by an IObject3D answer ray casts. Each cast first
 * rejects rays that miss the owner's world bounding volume. It then copies the ray into the
 * owner's local space through the inverse world transform, so the triangles never need
 * transforming. The boolean overload stops at the first hit it finds, while the other finds the
 * nearest hit and maps its position and normal back to world space.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyroZo.Utilities;
using SyroZo.Utilities.Core;

#endregion

namespace SyroZo.Physics.RayCasting
{
    /// <summary>
    /// A ray occluder from a triangle mesh
    /// </summary>
    public class TriangleMeshRayOccluder : IRayOccluder
    {
        #region Fields

        /// <summary>
        /// Held by reference, so later changes to the caller's list show up in ray casts.
        /// </summary>
        private List<Triangle> triangles;
        private IObject3D owner;

        #endregion

        #region Construction

        /// <summary>
        /// Owner may be null here but must be set before any Intersects call, since both overloads
        /// read its bounding volume and transform.
        /// </summary>
        public TriangleMeshRayOccluder(List<Triangle> triangles, IObject3D owner)
        {
            if (triangles == null)
            {
                throw new ArgumentNullException("triangles");
            }
            this.triangles = triangles;
            this.owner = owner;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the whole mesh's index buffer and builds one triangle per three consecutive
        /// indices, starting at the first entry and running across all parts. Each index is used
        /// directly as a position in mesh.GetMeshVertices().
        /// </summary>
        public static List<Triangle> GetMeshTriangles(ModelMesh mesh)
        {
            List<Triangle> lstTriangles = new List<Triangle>();
            Vector3[] vertices = mesh.GetMeshVertices();
            int numTriangles = 0;
            foreach (ModelMeshPart meshPart in mesh.MeshParts)
            {
                // The total triangle count over all parts decides how many index triples are read.
                numTriangles += meshPart.PrimitiveCount;
            }

            // The index element size decides whether the buffer is read as 16-bit or 32-bit
            // values; SizeInBytes divided by that size gives the array length.
            if (mesh.IndexBuffer.IndexElementSize == IndexElementSize.SixteenBits)
            {
                short[] iData = new short[mesh.IndexBuffer.SizeInBytes / 2];
                mesh.IndexBuffer.GetData<short>(iData);
                int index = 0;
                for (int i = 0; i < numTriangles; i++)
                {
                    Triangle triangle = new Triangle(vertices[iData[index++]],
                                                     vertices[iData[index++]],
                                                     vertices[iData[index++]]);
                    lstTriangles.Add(triangle);
                }
            }
            else
            {
                int[] iData = new int[mesh.IndexBuffer.SizeInBytes / 4];
                mesh.IndexBuffer.GetData<int>(iData);
                int index = 0;
                for (int i = 0; i < numTriangles; i++)
                {
                    Triangle triangle = new Triangle(vertices[iData[index++]], vertices[iData[index++]], vertices[iData[index++]]);
                    lstTriangles.Add(triangle);
                }
            }

            return lstTriangles;
        }

        #endregion

        #region IRayOccluder Members

        public IObject3D Owner
        {
            get
            {
                return owner;
            }
            set
            {
                owner = value;
            }
        }

        /// <summary>
        /// See <see cref="IRayOccluder.Intersects"/>.
        /// </summary>
        /// <param name="ray"></param>
        /// <returns></returns>
        public bool Intersects(LimitedRay ray)
        {
            // A cheap world-space rejection runs before any triangle work.
            if (!owner.BoundingVolume.Intersects(ray))
            {
                return false;
            }
            // A new ray instance is transformed, so the caller's ray stays unchanged.
            LimitedRay ray2 = LimitedRay.GetNewInstance(ray.Start, ray.End);
            ray2.Transform(Matrix.Invert(owner.WorldTransformation));
            BoundingBox bounds = ray2.BoundingBox;
            Vector3 normal = ray2.Normal;
            Vector3 origin = ray2.Start;
            Vector3 direction = ray2.Vector;
            // A mirroring world transform flips the facing, so the sign of the facing test is
            // inverted.
            int faceModifier = owner.WorldTransformation.HasNegativeScale() ? -1 : 1;
            Nullable<Vector3> intersectionPosition;
            foreach (Triangle t in triangles)
            {
                // Skips triangles that can't touch the local ray's bounding box before the exact
                // test.
                if (t.IsCompletelyOutsideFast(ref bounds))
                {
                    continue;
                }
                // Skips triangles whose normal points against the ray, as the nearest-hit
                // overload does.
                if (Vector3.Dot(t.Normal, normal) * faceModifier < 0)
                {
                    continue;
                }
                // Returns at the first hit found, which need not be the nearest.
                if (t.Intersects(origin, direction, out intersectionPosition))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// See <see cref="IRayOccluder.Intersects"/>.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="intersectionPosition"></param>
        /// <param name="intersectionNormal"></param>
        /// <returns></returns>
        public bool Intersects(LimitedRay ray, out Nullable<Vector3> intersectionPosition, out Nullable<Vector3> intersectionNormal)
        {
            intersectionPosition = null;
            intersectionNormal = null;
            if (!owner.BoundingVolume.Intersects(ray))
            {
                return false;
            }
            LimitedRay ray2 = LimitedRay.GetNewInstance(ray.Start, ray.End);
            ray2.Transform(Matrix.Invert(owner.WorldTransformation));
            BoundingBox bounds = ray2.BoundingBox;
            Vector3 normal = ray2.Normal;
            Vector3 origin = ray2.Start;
            Vector3 direction = ray2.Vector;
            int faceModifier = owner.WorldTransformation.HasNegativeScale() ? -1 : 1;
            Nullable<Vector3> localIntersectionPosition;
            float minDistance = float.MaxValue;
            Vector3 localIntersectionNormal;
            foreach (Triangle t in triangles)
            {
                if (t.IsCompletelyOutsideFast(ref bounds))
                {
                    continue;
                }
                localIntersectionNormal = t.Normal;
                // This keeps triangles whose normal has a non-negative dot with the ray, as the
                // first overload does, inverting the test for mirroring transforms.
                if (Vector3.Dot(localIntersectionNormal, normal) * faceModifier < 0)
                {
                    continue;
                }
                if (!t.Intersects(origin, direction, out localIntersectionPosition))
                {
                    continue;
                }
                // Distances are compared in local space. An affine transform scales lengths along
                // one line by a common factor, so the nearest local hit is also the nearest in
                // world space.
                float distance = Vector3.Distance(origin, localIntersectionPosition.Value);
                if (distance < minDistance)
                {
                    intersectionPosition = localIntersectionPosition;
                    intersectionNormal = localIntersectionNormal;
                    minDistance = distance;
                }
            }
            if (intersectionPosition != null)
            {
                // The hit position and normal go back to world space; TransformNormal ignores the
                // translation part of the world matrix.
                intersectionPosition = Vector3.Transform(intersectionPosition.Value, owner.WorldTransformation);
                intersectionNormal = Vector3.TransformNormal(intersectionNormal.Value, owner.WorldTransformation);
                return true;
            }
            return false;
        }
        #endregion
    }
}
