/*
 * Holds a scene's entities and keeps each one's OwnerEnabled flag in step with membership: an
 * added entity takes the scene's Enabled value and a removed one is set to false.
 * UpdateAllEntities updates every member from a snapshot.
 */
using System.Collections.Generic;
using FreedomQuest.Common.Entities;
using Microsoft.Xna.Framework;

namespace FreedomQuest.Common.Scenes
{
    public class SceneEntityCollection<T> : SyroZo.Utilities.ItemCollection<T> where T : GameEntity
    {
        private Scene owner;
        private List<T> tempList = new List<T>();

        protected SceneEntityCollection(Scene owner)
        {
            this.owner = owner;
            ItemAdded += OnItemAdded;
            ItemRemoved += OnItemRemoved;
        }

        protected Scene Owner
        {
            get { return owner; }
        }

        public virtual void UpdateAllEntities(float elapsedTime)
        {
            // Copying into tempList first lets an entity's update add or remove members without
            // disturbing this loop; a member removed mid-pass is skipped because removal cleared
            // its OwnerEnabled.
            tempList.AddRange(this);
            for (int i = 0; i < tempList.Count; ++i)
            {
                T item = tempList[i];
                item.Update(elapsedTime);
            }
            tempList.Clear();
        }

        private void OnItemAdded(object sender, SyroZo.Utilities.ItemEventArgs<T> e)
        {
            T item = e.Item;
            item.OwnerEnabled = owner.Enabled;
        }

        private void OnItemRemoved(object sender, SyroZo.Utilities.ItemEventArgs<T> e)
        {
            T item = e.Item;
            item.OwnerEnabled = false;
        }
    }
}
