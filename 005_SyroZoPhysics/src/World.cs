/*
 * Advances a rigid-body simulation in fixed time steps. Update releases pooled instances, adds the
 * elapsed time to a remainder and runs as many whole steps as fit. Each step clears and recomputes
 * body state, applies every force field to every body and integrates. It then collects contacts
 * from the broad phase, narrow phase and extra generators into a registry, resolves each contact
 * batch and refreshes derived data. The broad phase also serves as the body collection, and the
 * resolver's contact event is raised again from the World.
 */
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

using SyroZo.Physics.CollisionAlgorithms;
using SyroZo.Physics.ContactGeneration;
using SyroZo.Physics.ContactResolution;
using SyroZo.Physics.RayCasting;
using SyroZo.Utilities.Core;
using System.Runtime.CompilerServices;

namespace SyroZo.Physics
{
    public class World
    {
        #region Fields

        /// <summary>
        /// This is the limit on resolver iterations per batch when iterations are chosen
        /// automatically.
        /// </summary>
        private const uint maxIterations = 25;

        private IBroadPhase broadPhase;
        private INarrowPhase narrowPhase;
        private ContactResolver resolver;
        private List<IForceField> forceFields = new List<IForceField>();
        private List<IContactGenerator> contactGenerators = new List<IContactGenerator>();

        private IContactRegistry contactRegistry;

        private bool calculateIterations;
        private IDebugDrawer debugDrawer;

        private float remainedTime;
        private float maxTimeStep = 0.016666668f;
        private float maxAcceptableTimeStep = 0.0333333351f;

        #endregion;

        #region Properties (Public)

        /// <summary>
        /// The broad phase itself is the body collection, so adding or removing bodies here changes
        /// what it tests and what each step integrates.
        /// </summary>
        public ICollection<RigidBody> RigidBodies
        {
            get { return broadPhase; }
        }

        public ICollection<IForceField> ForceFields
        {
            get { return forceFields; }
        }

        public ICollection<IContactGenerator> ContactGenerators
        {
            get { return contactGenerators; }
        }

        #endregion

        #region Constructor

        public World(uint iterations, IDebugDrawer debugDrawer)
        {
            broadPhase = new SimpleBroadPhase();
            narrowPhase = new SimpleNarrowPhase();
            contactRegistry = new AdvancedContactRegistry();
            resolver = new ContactResolver(iterations);
            resolver.NewContacts += OnNewContacts;
            // Passing 0 makes RunPhysics choose the iteration count per batch; any other value
            // stays fixed in the resolver.
            calculateIterations = (iterations == 0);

            this.debugDrawer = debugDrawer;
        }
        #endregion

        #region Events

        public event EventHandler<ContactEventArgs> NewContacts;

        private void OnNewContacts(object sender, ContactEventArgs e)
        {
            // Raises the event again with the World as sender, and does nothing when no handler is
            // attached.
            if (NewContacts != null)
                NewContacts(this, e);
        }

        #endregion

        #region Methods (Public)

        public RayCastResult GetRayCastResult(LimitedRay ray, ICollection<RigidBody> exceptions)
        {
            return broadPhase.GetRayCastResult(ray, exceptions);
        }

        public void Update(float duration)
        {
            // The pools are released at the start of every Update, before any step runs.
            Contact.ReleaseAllInstances();
            ContactData.ReleaseAllInstances();
            ContactEventArgs.ReleaseAllInstances();
            LimitedRay.ReleaseAllInstances();
            CollisionParticipant.ReleaseAllInstances();
            RayCastResult.ReleaseAllInstances();

            remainedTime += duration;
            float usedTimeStep = maxTimeStep;

            // A long frame switches to the larger step. For example, 0.04 s runs two steps of 1/60
            // and carries about 0.0067 s over, while 0.08 s is at least 2 × 1/30, so it runs two
            // steps of 1/30 and carries about 0.0133 s over.
            if (duration >= maxAcceptableTimeStep * 2)
                usedTimeStep = maxAcceptableTimeStep;

            // Any time left below one step carries over into the next call.
            while (remainedTime >= usedTimeStep)
            {
                RunPhysics(usedTimeStep);
                remainedTime -= usedTimeStep;
            }
        }

        public float MaxTimeStep
        {
            get { return maxTimeStep; }
            set { maxTimeStep = value; }
        }

        public float MaxAcceptableTimeStep
        {
            get { return maxAcceptableTimeStep; }
            set { maxAcceptableTimeStep = value; }
        }

        #endregion

        #region Methods (Private)

        private void RunPhysics(float duration)
        {
            StartFrame();

            for (int i = 0; i < broadPhase.Count; i++)
            {
                RigidBody rb = broadPhase[i];
                for (int j = 0; j < forceFields.Count; j++)
                    forceFields[j].Affect(rb, duration);
            }

            for (int i = 0; i < broadPhase.Count; i++)
                broadPhase[i].Integrate(duration);

            GenerateContacts();

            var contactBatches = contactRegistry.GetContactBatches();

            for (int i = 0; i < contactBatches.Count; i++)
            {
                IList<Contact> contacts = contactBatches[i];

                if (debugDrawer != null)
                {
                    for (int j = 0; j < contacts.Count; j++)
                    {
                        Contact c = contacts[j];
                        debugDrawer.DrawContact(c.contactPoint, c.contactNormal);
                    }
                }

                // For example, 3 plain contacts give 12 iterations, 3 contacts with one
                // high-priority contact give 60, capped to 25, and 22 contacts give 22. For 60
                // contacts, 60 × 0.5 = 30, which is capped to 25.
                if (calculateIterations)
                {
                    double iterationsPerContact = 4;

                    // High priority only raises the rate for batches under 20 contacts. A batch of
                    // exactly 20 keeps the rate of 4 and gives 80, capped to 25.
                    if (contacts.Count < 20)
                    {
                        for (int j = 0; j < contacts.Count; j++)
                        {
                            Contact c = contacts[j];
                            if (c.IsHighPriority)
                            {
                                iterationsPerContact = 20;
                                break;
                            }
                        }
                    }

                    if (contacts.Count > 20)
                        iterationsPerContact = 1;
                    if (contacts.Count > 50)
                        iterationsPerContact = 0.5;

                    resolver.Iterations = (uint)(contacts.Count * iterationsPerContact);

                    if (resolver.Iterations > maxIterations)
                        resolver.Iterations = maxIterations;
                }

                resolver.ResolveContacts(contacts, duration);
            }

            // This runs after resolution, once contacts have changed the bodies.
            for (int i = 0; i < broadPhase.Count; i++)
                broadPhase[i].CalculateDerivedData();
        }

        private void StartFrame()
        {
            if (debugDrawer != null)
                debugDrawer.PrepareForNewFrame();

            foreach (var rb in broadPhase)
            {
                rb.ClearAccumulators();
                rb.CalculateDerivedData();
            }
        }

        private void GenerateContacts()
        {
            broadPhase.Update();

            if (debugDrawer != null)
            {
                for (int i = 0; i < broadPhase.Count; i++)
                {
                    RigidBody rb = broadPhase[i];
                    if (rb.CollisionShape != null)
                        debugDrawer.DrawBoundingVolume(
                            rb.CollisionShape.GetBoundingVolume(rb.WorldTransformation));
                }
            }

            var potentialContacts = broadPhase.GetPotentialContacts();
            narrowPhase.Update(potentialContacts);
            // The registry is prepared before the narrow phase and the generators add to it, and
            // is preprocessed only after all of them have added their contacts.
            contactRegistry.PrepareForNewFrame();
            narrowPhase.AddContact(contactRegistry);

            for (int i = 0; i < contactGenerators.Count; i++)
                contactGenerators[i].AddContact(contactRegistry);

            contactRegistry.PreprocessContacts();
        }

        #endregion
    }
}
