/*
 * Geometric queries and material mixing used by the collision algorithms. Two overloads find the
 * point of a triangle closest to a given point. They test regions in a fixed order: vertex a,
 * vertex b, edge ab, vertex c, edge ac, edge bc, then the face. The second overload also reports
 * which feature it found and rejects features whose bit is not set in a mask. A ray query
 * intersects a segment with a triangle. The remaining helpers combine friction and restitution of
 * two bodies and put a pair of collision participants in a fixed order.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;
using SyroZo.Physics.CollisionAlgorithms;

namespace SyroZo.Physics.CollisionAlgorithms
{
    static class CollisionHelper
    {
        /// <summary>
        /// Threshold for the near-parallel test in the ray query, and slack on its edge-sum check.
        /// </summary>
        const float smallNumber = 0.00000001f;

        /// <summary>
        /// Returns the nearest point using dot products of the edges with vectors from each corner
        /// to p; each early return is the region p's projection falls in. Example: a=(0,0,0),
        /// b=(1,0,0), c=(0,1,0), p=(0.5,-1,0) gives d1=0.5, d2=-1, d3=-0.5, d4=-1 and vc=-1. Edge
        /// ab is chosen with v=0.5/(0.5+0.5)=0.5, so the result is (0.5,0,0).
        /// </summary>
        public static Vector3 ClosestPtPointTriangle(Vector3 p,
                                                   Vector3 a,
                                                   Vector3 b,
                                                   Vector3 c)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0.0f && d2 <= 0.0f)
                return a;

            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0.0f && d4 <= d3)
                return b;

            // vc, vb and va below are unnormalised barycentric weights of c, b and a; a
            // non-positive weight together with the sign tests places p outside the opposite edge
            // and between its ends.
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
            {
                float v = d1 / (d1 - d3);
                return a + v * ab;
            }

            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0.0f && d5 <= d6)
                return c;

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
            {
                float w = d2 / (d2 - d6);
                return a + w * ac;
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
            {
                float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                return b + w * (c - b);
            }

            // For the same triangle and p=(0.25,0.25,1): va=0.5, vb=0.25, vc=0.25, so vn=wn=0.25
            // and the result is (0.25,0.25,0), the projection of p onto the face.
            float denom = 1.0f / (va + vb + vc);
            float vn = vb * denom;
            float wn = vc * denom;
            return a + ab * vn + ac * wn;
        }

        /// <summary>
        /// Uses the same region order as the overload above. When the region found has its bit in
        /// featureFlags, nearestPoint and featureId are set to that point and bit and true is
        /// returned. Otherwise false is returned and both ref values keep what the caller passed;
        /// no other feature is tried instead.
        /// </summary>
        public static bool ClosestPtPointTriangle(Vector3 p, Vector3 a, Vector3 b,
                                       Vector3 c, int featureFlags,
                                       ref int featureId,
                                       ref Vector3 nearestPoint)
        {
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;
            float d1 = Vector3.Dot(ab, ap);
            float d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0.0f && d2 <= 0.0f)
            {
                if ((featureFlags & IndexedTriangle.Vertex0Bit) != 0)
                {
                    nearestPoint = a;
                    featureId = IndexedTriangle.Vertex0Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp);
            float d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0.0f && d4 <= d3)
            {
                if ((featureFlags & IndexedTriangle.Vertex1Bit) != 0)
                {
                    nearestPoint = b;
                    featureId = IndexedTriangle.Vertex1Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
            {
                if ((featureFlags & IndexedTriangle.Edge0Bit) != 0)
                {
                    float v = d1 / (d1 - d3);
                    nearestPoint = a + v * ab;
                    featureId = IndexedTriangle.Edge0Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp);
            float d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0.0f && d5 <= d6)
            {
                if ((featureFlags & IndexedTriangle.Vertex2Bit) != 0)
                {
                    nearestPoint = c;
                    featureId = IndexedTriangle.Vertex2Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
            {
                if ((featureFlags & IndexedTriangle.Edge1Bit) != 0)
                {
                    float w = d2 / (d2 - d6);
                    nearestPoint = a + w * ac;
                    featureId = IndexedTriangle.Edge1Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
            {
                if ((featureFlags & IndexedTriangle.Edge2Bit) != 0)
                {
                    float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                    nearestPoint = b + w * (c - b);
                    featureId = IndexedTriangle.Edge2Bit;
                    return true;
                }
                else
                {
                    return false;
                }
            }



            float denom = 1.0f / (va + vb + vc);
            float vn = vb * denom;
            float wn = vc * denom;
            nearestPoint = a + ab * vn + ac * wn;
            // A face hit has no feature bit, so featureId is 0 and the face is accepted whatever
            // featureFlags holds.
            featureId = 0;
            return true;
        }

        /// <summary>
        /// Treats rayVector as a segment, so only hits between rayStart and rayStart + rayVector
        /// count. The plane comes from the cross product of the edges; the normal argument is only
        /// checked for being zero. On any miss intersectionPoint stays null.
        /// </summary>
        public static bool GetRayTriangleIntersection(
            Vector3 pointA,
            Vector3 pointB,
            Vector3 pointC,
            Vector3 normal,
            Vector3 rayStart,
            Vector3 rayVector,
            out Nullable<Vector3> intersectionPoint)
        {
            intersectionPoint = null;

            Vector3 edge1 = pointB - pointA;
            Vector3 edge2 = pointC - pointA;
            float d11 = Vector3.Dot(edge1, edge1);
            float d12 = Vector3.Dot(edge1, edge2);
            float d22 = Vector3.Dot(edge2, edge2);
            // det is the negated Gram determinant of the two edges. It is used to solve point − A
            // = x·edge1 + y·edge2 from the dot products with each edge, and it is zero for a
            // degenerate triangle.
            float det = d12 * d12 - d11 * d22;
            Vector3 crossNormal = Vector3.Cross(edge1, edge2);

            if (normal == Vector3.Zero)
            {
                return false;
            }

            Vector3 v1 = rayStart - pointA;
            float tempNominator = -Vector3.Dot(crossNormal, v1);
            float tempDnominator = Vector3.Dot(crossNormal, rayVector);
            // Check if the ray and the triangle are parallel.
            if (Math.Abs(tempDnominator) < smallNumber)
            {
                if (tempNominator == 0)
                {
                    // This case means that ray is on the plane (i.e. infinite number of intersections).
                    return false;
                }
                else
                {
                    // Ray is parallel but not on the plane.
                    return false;
                }
            }

            // Segment parameter of the plane crossing; values outside 0..1 lie before rayStart or
            // beyond its end.
            float parameterZ = tempNominator / tempDnominator;

            if (parameterZ < 0)
            {
                return false;
            }

            if (parameterZ > 1)
            {
                return false;
            }

            // Point is the intersection of the ray and the plane on which the triangle is located.
            Vector3 point = rayStart + parameterZ * rayVector;
            Vector3 edgevector1From0 = point - pointA;
            float mixedEdgeProduct1From0 = Vector3.Dot(edgevector1From0, edge1);
            float mixedEdgeProduct2From0 = Vector3.Dot(edgevector1From0, edge2);
            // Example: A=(0,0,0), B=(1,0,0), C=(0,1,0), rayStart=(0.25,0.25,1),
            // rayVector=(0,0,-2). The plane parameter is 0.5 and point=(0.25,0.25,0). With
            // d11=d22=1, d12=0 and det=-1, x=y=0.25, so the hit is accepted.
            float parameterX = (d12 * mixedEdgeProduct2From0 - d22 * mixedEdgeProduct1From0) / det;
            // Check if the point is out of ABC triangle.
            if (parameterX < 0 || 1f < parameterX)
            {
                return false;
            }

            float parameterY = (d12 * mixedEdgeProduct1From0 - d11 * mixedEdgeProduct2From0) / det;
            // Check if the point is out of ABC triangle.
            if (parameterY < 0 || (1f + smallNumber) < parameterY + parameterX)
            {
                return false;
            }

            intersectionPoint = point;
            return true;

        }




        /// <summary>
        /// Geometric mean of the two frictions. A null first body counts as friction 1 and a null
        /// second body is skipped, so two nulls give 1. Bodies with 0.4 and 0.9 give
        /// sqrt(0.36)=0.6.
        /// </summary>
        public static float GetFrictionBetweenTwoRigidBodies(RigidBody rigidBody1, RigidBody rigidBody2)
        {
            float friction = 1f;
            if (rigidBody1 != null)
            {
                friction = rigidBody1.Friction;
            }
            if (rigidBody2 != null)
            {
                friction = (float)Math.Sqrt(friction * rigidBody2.Friction);
            }
            return friction;
        }

        /// <summary>
        /// The larger of the two restitutions. With a null first body the result is max(0, second),
        /// and two nulls give 0.
        /// </summary>
        public static float GetRestitutionBetweenTwoRigidBodies(RigidBody rigidBody1, RigidBody rigidBody2)
        {
            float restitution = 0f;
            if (rigidBody1 != null)
            {
                restitution = rigidBody1.Restitution;
            }
            if (rigidBody2 != null)
            {
                restitution = Math.Max(restitution, rigidBody2.Restitution);
            }
            return restitution;
        }

        /// <summary>
        /// Swaps the two whenever participant1's shape does not have firstShapeId; participant2 is
        /// not checked, so the resulting order only means something when one of them has that id.
        /// </summary>
        public static void SwapParticipants(
            ref CollisionParticipant participant1,
            ref CollisionParticipant participant2,
            CollisionShapeId firstShapeId)
        {
            if (participant1.Shape.Id == firstShapeId)
                return;

            CollisionParticipant temp = participant1;
            participant1 = participant2;
            participant2 = temp;
        }

    }
}
