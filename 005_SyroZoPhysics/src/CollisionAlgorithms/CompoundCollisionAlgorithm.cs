/*
 * Handles a collision between a compound shape and any other shape by splitting the compound into
 * its children. Each child-versus-other pair goes to whatever algorithm the dispatcher in
 * collisionInfo returns for those two shapes. Each child becomes a temporary participant that
 * keeps the compound's rigid body, so contacts from any child act on the whole body.
 */
#region Using directives

using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionShapes;

#endregion

namespace SyroZo.Physics.CollisionAlgorithms
{
    public class CompoundCollisionAlgorithm : ICollisionAlgorithm
    {
        #region ICollisionAlgorithm Members

        /// <summary>
        /// See <see cref="ICollisionAlgorithm.Collide"/>.
        /// </summary>
        /// <param name="participant1"></param>
        /// <param name="participant2"></param>
        /// <param name="collisionInfo"></param>
        public void Collide(CollisionParticipant participant1, CollisionParticipant participant2, CollisionInfo collisionInfo)
        {
            // The cast below needs participant1 to hold the compound shape after this call; if it
            // doesn't, the cast yields null.
            CollisionHelper.SwapParticipants(ref participant1, ref participant2, CollisionShapeId.CompoundShape);
            CompoundCollisionShape participant1CompoundShape = participant1.Shape as CompoundCollisionShape;

            // The other shape's world bounds are the same for every child, so they are computed
            // once before the loop.
            BoundingBox participant2Bounds = participant2.Shape.GetBoundingVolume(participant2.WorldTransformation);
            for (int i = 0; i < participant1CompoundShape.Children.Count; i++)
            {
                CompoundCollisionShape.ChildCollisionShape childShape = participant1CompoundShape.Children[i];
                // XNA uses row vectors, so the child's offset is applied first and the compound's
                // world transform second. Example: a child offset 1 unit along X on a body at
                // (5,0,0) with no rotation ends up at (6,0,0).
                Matrix transformation = childShape.Offset * participant1.WorldTransformation;
                BoundingBox participant1ChildBounds = childShape.Shape.GetBoundingVolume(transformation);
                // A cheap box test skips children far from the other shape before any narrow-phase
                // work is done.
                if (participant2Bounds.Intersects(participant1ChildBounds))
                {
                    CollisionParticipant newParticipant1 =
                        CollisionParticipant.GetNewInstance(participant1.RigidBody,
                                                            childShape.Shape, transformation);
                    ICollisionAlgorithm collisionAlgorithm =
                        collisionInfo.CollisionDispatcher.GetCollisionAlgorithm(newParticipant1.Shape,
                                                                                participant2.Shape);
                    // No algorithm is registered for this shape pair, so the child is skipped and
                    // the remaining children are still tested.
                    if (collisionAlgorithm == null)
                    {
                        continue;
                    }
                    collisionAlgorithm.Collide(newParticipant1, participant2, collisionInfo);
                }
            }
        }

        #endregion
    }
}
