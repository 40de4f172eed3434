using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using SyroZo.Physics.CollisionAlgorithms;
using SyroZo.Physics.CollisionShapes;

namespace SyroZo.Physics.PhysicalCharacters
{
    /// <summary>
    /// This class handles the collition detection of characters with
    /// other datatypes.
    /// </summary>
    internal class CharacterCollisionAlgorithm : ICollisionAlgorithm
    {
        /// <summary>
        /// This list is reused across calls and is cleared at the end of Collide, so the algorithm
        /// must not be re-entered while a call is running.
        /// </summary>
        private List<Contact> contacts = new List<Contact>();

        private CompoundCollisionAlgorithm compoundCollisionAlgorithm
            = new CompoundCollisionAlgorithm();

        /// <summary>
        /// Takes two collition participants and uses a sub collition dispatcher to see
        /// if they interfere. It then analyzes the collition points and normals and
        /// modifies the physical dynamics appropriately.
        /// </summary>
        /// <param name="participant1">The first collition participant.</param>
        /// <param name="participant2">The second collition participant.</param>
        /// <param name="collisionInfo">The collition information about the detected collition.</param>
        public void Collide(CollisionParticipant participant1, CollisionParticipant participant2,
            CollisionInfo collisionInfo)
        {
            // Sort the participants into logical order, with the first rigid body being
            // the character.
            CollisionHelper.SwapParticipants(ref participant1, ref participant2,
                CollisionShapeId.Character);

            // The swap above guarantees participant1 is the character, so this cast never yields
            // null unless the shape id and the type disagree.
            CharacterCollisionShape characterShape
                = participant1.Shape as CharacterCollisionShape;

            // Enable the character's compound collition shape because we need the two
            // capsules on top of each other to act as one. We need a kind of "leniant"
            // collition detection.
            characterShape.ActLikeCompoundShape = true;

            // Collect the raw contacts in a separate list so they can be filtered
            // before they are reported.
            CollisionInfo infoCopy = new CollisionInfo(collisionInfo.CollisionDispatcher,
                contacts);

            // Let the collition dispatcher pick the algorithm for the two shapes and
            // run it.
            ICollisionAlgorithm algorithm = collisionInfo.CollisionDispatcher.GetCollisionAlgorithm(
                participant1.Shape, participant2.Shape);
            // Contacts go into the private list first so they can be filtered before any of them
            // reach collisionInfo.
            algorithm.Collide(participant1, participant2, infoCopy);

            foreach (Contact contact in contacts)
            {
                // The original normal is saved here because the Y component is cleared below and
                // must be restored when the horizontal part is too small.
                Vector3 normal = contact.contactNormal;

                // Allow the character to stand on the ground or on steep stairs and climb them.
                if (Math.Abs(normal.Y) > float.Epsilon)
                {
                    // Null out the y component in the collition normal, because we don't care about
                    // the character beeing able to stand on slopes and such, since the character
                    // is allowed to stand on slopes and is well supported. When he hits a wall,
                    // the collition will get reported because the y component only exists in the
                    // collition between the ground and feet.
                    contact.contactNormal.Y = 0.0f;
                    // With the vertical part removed, the length is the horizontal part: a normal
                    // of (0.6, 0.8, 0) leaves 0.6 and is kept as a wall contact.
                    float magnitude = contact.contactNormal.Length();

                    // Make sure the character collides first with the
                    // wall, not the feet.
                    if (magnitude > 0.1f)
                    {
                        // The normal is scaled back to unit length so the wall contact pushes
                        // purely sideways.
                        contact.contactNormal /= magnitude;

                        // If the collition is determined to be valid, use it.
                        collisionInfo.Contacts.Add(contact);
                    }
                    else
                    {
                        // The contact point is compared with the character's center, since only
                        // points up to half the height above it count as foot contacts.
                        Vector3 position = participant1.WorldTransformation.Translation;

                        // If this collition point is close to the body, accept it.
                        if (contact.contactPoint.Y
                            <= position.Y + characterShape.CharacterHeight / 2)
                        {
                            // If this collition is with the feet, allow it.
                            contact.contactNormal = normal;
                            // The penetration is the height of the contact point relative to the
                            // character's center, so points below the center give a negative
                            // value.
                            contact.penetration = contact.contactPoint.Y - position.Y;
                            // The contact is moved to the character's center.
                            contact.contactPoint = position;

                            collisionInfo.Contacts.Add(contact);
                        }
                        else
                        {
                            // Restore the original collition normal and accept the contact.
                            contact.contactNormal = normal;

                            // Contacts above the foot band keep their full original normal,
                            // including the vertical part.
                            collisionInfo.Contacts.Add(contact);
                        }
                    }
                }
                else
                {
                    // Horizontal normal, gets accepted because it can only happen for facets
                    // or walls, and so is acceptable.
                    collisionInfo.Contacts.Add(contact);
                }
            }

            // The list is emptied before returning, but the same Contact objects are still
            // referenced from collisionInfo.
            contacts.Clear();

            // Clean the compound collition shape tag so calculations don't get distorted.
            characterShape.ActLikeCompoundShape = false;
        }
    }
}
