using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Runtime.CompilerServices;

namespace SyroZo.Physics.ContactResolution
{
    /// <summary>
    /// Resolves the contacts using the contact software resolution
    /// algorithm used in the SyroZo.Physics.
    /// </summary>
    class ContactResolver
    {
        // Number of iterations required in the velocity adjust loop.
        private uint velocityIterations;

        // Number of iterations required in the position adjust loop.
        private uint positionIterations;

        // Amount of iteration that has been done in the velocity check.
        private uint velocityIterationsUsed;

        // Amount of iteration that has been done in the position check.
        private uint positionIterationsUsed;

        // Velocity epsilon.
        private float velocityEpsilon = 0.01f;

        // Position epsilon.
        private float positionEpsilon = 0.003f;

        // EventHandler to be called when new contacts are received.
        private EventHandler<ContactEventArgs> newContacts;        

        /// <summary>
        /// Constructor. Sets the number of iteration to use.
        /// </summary>
        /// <param name="iterations">Number of velocity and position iterations per frame.</param>
        public ContactResolver(uint iterations)
        {
            // The single iteration count sets the limit for both loops. Setting Iterations later
            // changes both together.
            velocityIterations = iterations;
            positionIterations = iterations;
        }

        /// <summary>
        /// Gets and sets the number of iteration of both position and
        /// velocity iteration loops.
        /// </summary>
        public uint Iterations
        {
            // Only the position count is returned. This matches the velocity count because the
            // only setters write both.
            get { return positionIterations; }
            set
            {
                velocityIterations = value;
                positionIterations = value;
            }
        }

        /// <summary>
        /// Event to be fired when new contacts are received.
        /// </summary>
        public event EventHandler<ContactEventArgs> NewContacts
        {
            // Synchronized locks the instance for add and remove, so concurrent subscriptions do
            // not lose handlers.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                newContacts += value;
            }

            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                newContacts -= value;
            }
        }

        /// <summary>
        /// Raises new contacts event.
        /// </summary>
        private void RaiseNewContacts(IList<Contact> contacts)
        {
            if (newContacts != null)
                newContacts(this, ContactEventArgs.GetNewInstance(contacts));
        }

        /// <summary>
        /// Indicates if the resolver is valid.
        /// 
        /// Resolver is not valid if epsilons are negative or
        /// iterations are 0.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Both iteration counts must be above zero. Of the epsilons, only positionEpsilon
                // is checked, and it is checked twice; velocityEpsilon is not checked.
                return
                    (velocityIterations > 0) &&
                    (positionIterations > 0) &&
                    ((positionEpsilon >= 0.0f) &&
                    (positionEpsilon >= 0.0f));
            }
        }

        /// <summary>
        /// Resolves a set of contacts.
        /// </summary>
        internal void ResolveContacts(IList<Contact> contacts, float duration)
        {
            // Quit if there's no contacts.
            if (contacts.Count == 0)
                return;

            // Make sure resolver parameters are ok.
            if (!IsValid)
                return;

            // CalculateInternals must run before either adjustment loop, because both loops read
            // the contact data it fills in.
            PrepareContacts(contacts, duration);

            // Resolver the interpenetration problems with the contacts.
            AdjustPositions(contacts, duration);

            // Resolve the velocity problems with the contacts.
            AdjustVelocities(contacts, duration);
        }

        /// <summary>
        /// Prepares the contacts for processing.
        /// </summary>
        /// <param name="contacts">Contacts to prepare.</param>
        /// <param name="duration">Time.</param>
        private void PrepareContacts(IList<Contact> contacts, float duration)
        {
            // Generate contact velocity and axis information.
            for (int i = 0; i < contacts.Count; i++)
            {
                // Calculate the internal contact data (bypass and accelration velocity).
                contacts[i].CalculateInternals(duration);
            }

            // Subscribers receive the contacts after their internals are calculated and before any
            // positions or velocities are changed.
            RaiseNewContacts(contacts);
        }

        /// <summary>
        /// Vectors used in the AdjustVelocity methods.
        /// </summary>
        private Vector3[] velocityChange = new Vector3[2];
        /// <summary>
        /// These arrays are reused on every call to avoid allocation, so one resolver must not
        /// resolve two contact sets at the same time. Index 0 and index 1 are the two bodies of the
        /// resolved contact.
        /// </summary>
        private Vector3[] rotationChange = new Vector3[2];

        /// <summary>
        /// Resolves the velocity problems with the contact.
        /// </summary>
        /// <param name="contacts">Contacts to be processed.</param>
        private void AdjustVelocities(IList<Contact> contacts, float duration)
        {
            // Each pass fixes only the contact with the largest desiredDeltaVelocity. The loop
            // ends when none exceeds velocityEpsilon, or when velocityIterations passes have run.
            velocityIterationsUsed = 0;
            while (velocityIterationsUsed < velocityIterations)
            {
                // Find the contact with the largest closing velocity.
                float max = velocityEpsilon;
                // The value contacts.Count is a sentinel meaning that no contact is above the
                // epsilon.
                int index = contacts.Count;
                for (int i = 0; i < contacts.Count; i++)
                {
                    if (contacts[i].desiredDeltaVelocity > max)
                    {
                        max = contacts[i].desiredDeltaVelocity;
                        index = i;
                    }
                }

                // All contacts have now been fixed.
                if (index == contacts.Count)
                    break;

                // Match the awake state at the contact.
                contacts[index].MatchAwakeState();

                // Do the resolution on the contact that came out top.
                contacts[index].ApplyVelocityChange(velocityChange,
                    rotationChange);

                // With the changes, some velocities of the other contacts may change.
                // We have to make sure that these are updated if needed.
                for (int i = 0; i < contacts.Count; i++)
                {
                    // Check each body in the contact
                    for (int j = 0; j < 2; j++)
                    {
                        // Only contacts that share a body with the resolved contact are updated.
                        // Null bodies are skipped, and so are bodies marked IsUserControlled,
                        // whose contact data is left stale.
                        if (contacts[i].rigidBodies[j] != null &&
                            !contacts[i].rigidBodies[j].IsUserControlled)
                        {
                            // Check for a match with each body in the newly
                            // resolved contact.
                            for (int k = 0; k < 2; k++)
                            {
                                if (contacts[i].rigidBodies[j] == 
                                    contacts[index].rigidBodies[k])
                                {
                                    // The change in velocity at this contact point is the body's
                                    // linear change plus its rotational change crossed with the
                                    // point's offset from the body.
                                    Vector3 deltaVelocity = 
                                         velocityChange[k] +
                                        Vector3.Cross(rotationChange[k],
                                            contacts[i].relativeContactPosition[j]);

                                    // The sign of the change is negative if
                                    // we're dealing with the second body in a contact.
                                    contacts[i].contactVelocity += 
                                        Vector3Extension.TransformTranspose(
                                            deltaVelocity, 
                                            contacts[i].contactToWorld)                                        
                                        * (j == 0 ? 1.0f : -1.0f);
                                    // The desired change is recalculated from the updated contact
                                    // velocity, so the next pass picks its maximum from current
                                    // values.
                                    contacts[i].CalculateDesiredDeltaVelocity(duration);
                                }
                            }                            
                        } 
                    }                                       
                }
                
                // Passes are counted even when a pass changes nothing. velocityIterationsUsed
                // keeps the count after the loop ends.
                velocityIterationsUsed++;
            }
        }

        /// <summary>
        /// Vectors used in the AdjustPosition method.
        /// </summary>
        private Vector3[] linearChange = new Vector3[2];
        /// <summary>
        /// These are reused in the same way as velocityChange and rotationChange, and the same
        /// single-call limit applies.
        /// </summary>
        private Vector3[] angularChange = new Vector3[2];

        /// <summary>
        /// Resolves the position problems with the contacts.
        /// </summary>
        /// <param name="contacts">Contacts to be processed.</param>
        private void AdjustPositions(IList<Contact> contacts, float duration)
        {
            // Penetration is resolved with the same greedy choice: the deepest contact above
            // positionEpsilon is fixed first. This runs before the velocity loop.
            positionIterationsUsed = 0;
            while (positionIterationsUsed < positionIterations)
            {
                // Find biggest penetration.
                float max = positionEpsilon;
                // The value contacts.Count is the sentinel for "nothing above the epsilon". An
                // empty list never reaches this point.
                int index = contacts.Count;
                for (int i = 0; i < contacts.Count; i++)
                {
                    if (contacts[i].penetration > max)
                    {
                        max = contacts[i].penetration;
                        index = i;
                    }
                }
                // All contacts have been prosessed.
                if (index == contacts.Count)
                    break;

                // Match the awake state at the contact.
                contacts[index].MatchAwakeState();

                // Resolve interpenetration.
                contacts[index].ApplyPositionChange(
                    linearChange, angularChange, max);

                // With the changes, some penetration values on the
                // other contacts might have changed.
                for (int i = 0; i < contacts.Count; i++)
                {
                    // Moving a shared body changes the penetration of other contacts. A movement
                    // along the normal lowers the penetration for body 0 and raises it for body 1,
                    // which is the opposite sign from the velocity update.
                    for (int j = 0; j < 2; j++)
                    {
                        if (contacts[i].rigidBodies[j] != null &&
                            !contacts[i].rigidBodies[j].IsUserControlled)
                        {
                            // Check for match with each body in the newly
                            // resolved contact.
                            for (int k = 0; k < 2; k++)
                            {
                                if (contacts[i].rigidBodies[j] ==
                                    contacts[index].rigidBodies[k])
                                {
                                    // Despite the name, this is a positional displacement at the
                                    // contact point, not a velocity.
                                    Vector3 linearDeltaVelocity = linearChange[k] +
                                        Vector3.Cross(
                                        angularChange[k],
                                        contacts[i].relativeContactPosition[j]);

                                    // The sign of the change is positive if
                                    // we're dealing with the second body.
                                    contacts[i].penetration += 
                                        Vector3.Dot(linearDeltaVelocity,
                                        contacts[i].contactNormal)
                                        * (j == 0 ? -1 : 1);
                                }
                            }
                        }                        
                    }
                }

                // If the iteration limit runs out, some contacts may still be deeper than
                // positionEpsilon.
                positionIterationsUsed++;
            }
        }
    }
}
