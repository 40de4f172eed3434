/*
 * Declares an event type that carries no data and has only a parameterless constructor.
 */
using System.Xml.Serialization;

using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Common.Entities;

namespace FreedomQuest.Common.Story
{
    public class ObjectFunctionEvent
    {
        public ObjectFunctionEvent()
        {
        }
    }
}
