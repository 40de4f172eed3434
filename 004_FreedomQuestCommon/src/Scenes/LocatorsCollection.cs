/*
 * Scene collection of locators with lookup by name: the string indexer scans in order and returns
 * the first locator whose Name matches exactly, or null.
 */
using FreedomQuest.Common.Entities;

namespace FreedomQuest.Common.Scenes
{
    public class LocatorsCollection : SceneEntityCollection<Locator>
    {
        internal LocatorsCollection(Scene owner) : base(owner) {}

        public Locator this[string locatorName]
        {
            get
            {
                foreach (Locator locator in this)
                    if (locator.Name == locatorName)
                        return locator;
                return null;
            }
        }
    }
}
