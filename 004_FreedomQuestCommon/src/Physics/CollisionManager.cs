using System.Collections.Generic;
using SyroZo.Physics;
using SyroZo.Physics.ContactResolution;

namespace FreedomQuest.Common.Physics
{
    /// <summary>
    /// Collects the contacts of a physics world during its step and hands them to the collision
    /// action manager on each update.
    /// </summary>
    public class CollisionManager
    {
        private CollisionActionManager actionManager = new CollisionActionManager();
        private List<ExtendedContactData> contacts = new List<ExtendedContactData>();

        /// <summary>
        /// Starts listening to the contacts of the world.
        /// </summary>
        public CollisionManager(World world)
        {
            world.NewContacts += this.OnNewContacts;
        }

        /// <summary>
        /// Gets the manager of the actions run on collisions.
        /// </summary>
        public CollisionActionManager ActionManager
        {
            get { return this.actionManager; }
        }

        /// <summary>
        /// Runs the actions of the contacts found since the last update; call it after the world
        /// has stepped.
        /// </summary>
        public void Update(float elapsedTime)
        {
            this.actionManager.Update(this.contacts);
            this.contacts.Clear();
            // The contacts are pooled, so they are handed back only after the actions ran.
            ExtendedContactData.ReleaseAllInstances();
        }

        private void OnNewContacts(object sender, ContactEventArgs e)
        {
            // The world's contact data is pooled and reused on its next step, so it is copied
            // here.
            foreach (ContactData contact in e.Contacts)
            {
                this.contacts.Add(ExtendedContactData.GetNewInstance(contact));
            }
        }
    }
}
