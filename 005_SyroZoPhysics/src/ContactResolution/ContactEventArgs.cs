/*
 * Builds event arguments that carry a copy of each contact from a simulation step as ContactData,
 * keeping them in a static pool. GetNewInstance takes the next free instance, clears its list and
 * fills it with one pooled ContactData per contact. ReleaseAllInstances only rewinds the counter,
 * so instances handed out earlier are reused and overwritten by later calls.
 */
using System;
using System.Collections.Generic;

namespace SyroZo.Physics.ContactResolution
{
    /// <summary>
    /// Holds information about the detected contacts in a set of objects
    /// during a physics simulation step.
    /// </summary>
    public class ContactEventArgs : EventArgs
    {
        private List<ContactData> contacts = new List<ContactData>();

        public static ContactEventArgs GetNewInstance(IList<Contact> contacts)
        {
            ContactEventArgs contactArgs = GetInstanceFromBuffer();
            // A reused instance still holds the contacts from its last use, so the list must be
            // emptied first.
            contactArgs.contacts.Clear();
            for (int i = 0; i < contacts.Count; i++)
            {
                contactArgs.contacts.Add(ContactData.GetNewInstance(contacts[i]));
            }

            return contactArgs;
        }

        public static void ReleaseAllInstances()
        {
            // Rewinds only this pool; ContactData keeps its own counter and needs its own
            // ReleaseAllInstances call.
            usedInstances = 0;
        }

        #region AutomaticInstanceManagement

        private static List<ContactEventArgs> instaces
            = new List<ContactEventArgs>();

        private static int usedInstances = 0;

        private static ContactEventArgs GetInstanceFromBuffer()
        {
            ContactEventArgs bodyArgs = null;

            int count = instaces.Count;
            // With 3 pooled and 2 used, index 2 is reused; with 3 used, a fourth instance is
            // created and appended.
            if (count > usedInstances)
            {
                bodyArgs = instaces[usedInstances];
                usedInstances++;
            }
            else
            {
                bodyArgs = new ContactEventArgs();
                instaces.Add(bodyArgs);
                usedInstances++;
            }

            return bodyArgs;
        }

        #endregion

        /// <summary>
        /// Private so instances come only through GetNewInstance and the pool.
        /// </summary>
        private ContactEventArgs()
        {
        }

        public List<ContactData> Contacts
        {
            get { return contacts; }
        }
    }
}
