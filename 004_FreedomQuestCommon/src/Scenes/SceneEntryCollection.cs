/*
 * Holds a scene's entries and looks them up by a numeric id given as a string.
 */
using System;

using Tools.GameTypes.GameScenes.Nodes;
using FreedomQuest.Common.Entities;
using System.Globalization;


namespace FreedomQuest.Common.Scenes
{
    public class SceneEntryCollection : SceneEntityCollection<SceneEntry>
    {
        internal SceneEntryCollection(Scene owner) : base(owner)
        {
        }

        public SceneEntry this[string id]
        {
            get
            {
                // The id is parsed with the invariant culture, so non-numeric text throws, and a
                // linear scan returns the first entry with that Id. For example, "7" finds the
                // first entry whose Id is 7; no match throws.
                int intId = int.Parse(id, CultureInfo.InvariantCulture);
                foreach (SceneEntry entry in this)
                {
                    if (entry.SceneEntryProperties.Id == intId)
                    {
                        return entry;
                    }
                }

                throw new ApplicationException("There is no entry with given ID in this scene.");
            }
        }
    }

}
