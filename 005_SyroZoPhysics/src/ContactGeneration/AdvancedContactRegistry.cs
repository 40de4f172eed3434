/*
 * Collects the contacts found in a frame, groups them into batches that share movable rigid
 * bodies, and trims single-body batches to their deepest contacts. The expected order per frame is
 * PrepareForNewFrame, AddContact for each contact, PreprocessContacts, then GetContactBatches.
 * Batch and body lists come from pools that are reset rather than reallocated on each
 * PreprocessContacts. The lists returned by GetContactBatches are therefore reused and overwritten
 * when the next frame is processed.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

#endregion

namespace SyroZo.Physics.ContactGeneration
{
    /// <summary>
    /// An implementation of a <see cref="IContactRegistry"/> that can batch up to four contacts per
    /// pair of rigid bodies, supporting resting contact.
    /// </summary>
    class AdvancedContactRegistry : IContactRegistry
    {
        #region Fields

        /// <summary>
        /// Upper bound on the contacts kept per movable body in a batch, and the size of the two
        /// scratch arrays used when trimming.
        /// </summary>
        private const int contactsPerPair = 4;
        /// <summary>
        /// Number of pooled lists handed out since the last ReleaseAllLists; lists at or beyond
        /// this index are free for reuse.
        /// </summary>
        private int usedContactLists;
        private int usedBodyLists;

        /// <summary>
        /// Raw contacts for the current frame, before batching or trimming.
        /// </summary>
        private List<Contact> newContacts = new List<Contact>();
        /// <summary>
        /// Parallel to contactBatchInvolvedRigidBodies: entry i of each list describes the same
        /// batch.
        /// </summary>
        private List<IList<Contact>> contactBatches = new List<IList<Contact>>();
        private List<List<RigidBody>> contactBatchInvolvedRigidBodies = new List<List<RigidBody>>();
        /// <summary>
        /// Pools that own every list ever handed out; lists are never removed, only cleared and
        /// reused.
        /// </summary>
        private List<List<Contact>> contactLists = new List<List<Contact>>();
        private List<List<RigidBody>> bodyLists = new List<List<RigidBody>>();

        private float[] bestPenetrations = new float[contactsPerPair];
        private Contact[] bestContacts = new Contact[contactsPerPair];

        #endregion

        #region IContactRegistry Members

        /// <summary>
        /// See <see cref="IContactRegistry.PrepareForNewFrame"/>
        /// </summary>
        public void PrepareForNewFrame()
        {
            // Must run before PreprocessContacts, which appends to contactBatches without clearing
            // it.
            newContacts.Clear();
            contactBatches.Clear();
            contactBatchInvolvedRigidBodies.Clear();
        }

        /// <summary>
        /// See <see cref="IContactRegistry.AddContact"/>
        /// </summary>
        /// <param name="contact"></param>
        public void AddContact(Contact contact)
        {
            newContacts.Add(contact);
        }

        /// <summary>
        /// See <see cref="IContactRegistry.PreprocessContacts"/>
        /// </summary>
        public void PreprocessContacts()
        {
            // Marks every pooled list free before the new batches take them.
            ReleaseAllLists();
            for (int i = 0; i < newContacts.Count; i++)
            {
                AddContactToProperBatch(newContacts[i]);
            }
            // Trimming runs after all contacts are batched so that each batch's final body count
            // is known.
            for (int i = 0; i < contactBatches.Count; i++)
            {
                ReduceContactBatch(i);
            }
        }

        /// <summary>
        /// See <see cref="IContactRegistry.GetContactBatches"/>
        /// </summary>
        /// <returns></returns>
        public IList<IList<Contact>> GetContactBatches()
        {
            return contactBatches;
        }

        /// <summary>
        /// See <see cref="IContactRegistry.NumberOfContacts"/>
        /// </summary>
        public int NumberOfContacts
        {
            // Counts every contact added this frame, including any later dropped from a batch by
            // trimming.
            get { return newContacts.Count; }
        }

        #endregion

        /// <summary>
        /// A contact joins the first batch that already holds one of its movable bodies. Bodies
        /// with CanBePushed false are never recorded, so contacts that share only an immovable body
        /// can end up in different batches. Example: contacts A–ground and B–ground, with the
        /// ground immovable, form two batches.
        /// </summary>
        private void AddContactToProperBatch(Contact contact)
        {
            for (int i = 0; i < contactBatches.Count; i++)
            {
                if (contact.rigidBodies[0].CanBePushed && contactBatchInvolvedRigidBodies[i].Contains(contact.rigidBodies[0]))
                {
                    if (contact.rigidBodies[1].CanBePushed && !contactBatchInvolvedRigidBodies[i].Contains(contact.rigidBodies[1]))
                    {
                        contactBatchInvolvedRigidBodies[i].Add(contact.rigidBodies[1]);
                    }
                    contactBatches[i].Add(contact);
                    return;
                }
                else if (contact.rigidBodies[1].CanBePushed && contactBatchInvolvedRigidBodies[i].Contains(contact.rigidBodies[1]))
                {
                    if (contact.rigidBodies[0].CanBePushed && !contactBatchInvolvedRigidBodies[i].Contains(contact.rigidBodies[0]))
                    {
                        contactBatchInvolvedRigidBodies[i].Add(contact.rigidBodies[0]);
                    }
                    contactBatches[i].Add(contact);
                    return;
                }
            }
            AddToNewBatch(contact);
        }

        /// <summary>
        /// Starts a batch holding only this contact; its body list gets zero, one or two entries,
        /// depending on which bodies can be pushed.
        /// </summary>
        private void AddToNewBatch(Contact contact)
        {
            int newBatchIndex = contactBatches.Count;
            contactBatches.Add(GetNewContactList());
            contactBatches[newBatchIndex].Add(contact);
            contactBatchInvolvedRigidBodies.Add(GetNewBodyList());
            if (contact.rigidBodies[0].CanBePushed)
            {
                contactBatchInvolvedRigidBodies[newBatchIndex].Add(contact.rigidBodies[0]);
            }
            if (contact.rigidBodies[1].CanBePushed)
            {
                contactBatchInvolvedRigidBodies[newBatchIndex].Add(contact.rigidBodies[1]);
            }
        }

        /// <summary>
        /// Returns the next free pooled list, cleared, or creates and registers a new one when the
        /// pool is used up; either way usedContactLists grows by one.
        /// </summary>
        private List<Contact> GetNewContactList()
        {
            List<Contact> ret = null;
            int count = contactLists.Count;
            if (count > usedContactLists)
            {
                ret = contactLists[usedContactLists];
                ret.Clear();
                usedContactLists++;
            }
            else
            {
                ret = new List<Contact>();
                contactLists.Add(ret as List<Contact>);
                usedContactLists++;
            }
            return ret;
        }

        private List<RigidBody> GetNewBodyList()
        {
            List<RigidBody> ret = null;
            int count = bodyLists.Count;
            if (count > usedBodyLists)
            {
                ret = bodyLists[usedBodyLists];
                ret.Clear();
                usedBodyLists++;
            }
            else
            {
                ret = new List<RigidBody>();
                bodyLists.Add(ret as List<RigidBody>);
                usedBodyLists++;
            }
            return ret;
        }

        /// <summary>
        /// Set all lists to unused
        /// </summary>
        public void ReleaseAllLists()
        {
            usedContactLists = 0;
            usedBodyLists = 0;
        }

        /// <summary>
        /// Leaves a batch alone while it holds at most contactsPerPair contacts per movable body,
        /// and trims only batches with exactly one movable body. Example: one movable body with 6
        /// contacts of penetration 0.1, 0.5, 0.3, 0.2, 0.4 and 0.05 exceeds 4. The batch then keeps
        /// 0.5, 0.4, 0.3 and 0.2, in that order.
        /// </summary>
        private void ReduceContactBatch(int batchIndex)
        {
            IList<Contact> batch = contactBatches[batchIndex];
            List<RigidBody> involvedRigidBodies = contactBatchInvolvedRigidBodies[batchIndex];
            if (batch.Count <= involvedRigidBodies.Count * contactsPerPair)
            {
                return;
            }
            if (involvedRigidBodies.Count == 1)
            {
                // Resets the scratch slots; 0 is the starting bar, so contacts with zero or
                // negative penetration are never kept.
                for (int i = 0; i < contactsPerPair; i++)
                {
                    bestPenetrations[i] = 0;
                    bestContacts[i] = null;
                }

                for (int j = 0; j < batch.Count; j++)
                {
                    Contact contact = batch[j];
                    // Inserts into a list sorted deepest first. The contact takes the first slot
                    // it strictly beats, shallower entries shift down one, and the last entry
                    // drops out.
                    for (int k = 0; k < contactsPerPair; k++)
                    {
                        if (contact.penetration > bestPenetrations[k])
                        {
                            for (int m = contactsPerPair - 1; m > k; m--)
                            {
                                bestPenetrations[m] = bestPenetrations[m - 1];
                                bestContacts[m] = bestContacts[m - 1];
                            }
                            bestPenetrations[k] = contact.penetration;
                            bestContacts[k] = contact;
                            break;
                        }
                    }
                }
                batch.Clear();
                // Null slots remain when fewer than four contacts had positive penetration, and
                // they are skipped.
                foreach (Contact contact in bestContacts)
                {
                    if (contact != null)
                    {
                        batch.Add(contact);
                    }
                }
            }
        }
    }
}
