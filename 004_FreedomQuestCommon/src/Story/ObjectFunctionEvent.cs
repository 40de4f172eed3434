using System.Xml.Serialization;
using SyroZo.Utilities.Extensions;

using Tools.GameTypes.Story.StoryActions;
using FreedomQuest.Common.Test;
using FreedomQuest.Common.SceneManagement;
using FreedomQuest.Common.Entities;
using FreedomQuest.Common.Actions;
using FreedomQuest.Common.Story.StoryActions;

namespace FreedomQuest.Common.Story
{
    /// <summary>
    /// Carries no data; it exists only as a type.
    /// </summary>
    public class ObjectFunctionEvent
    {
        public ObjectFunctionEvent()
        {
        }
    }
}
