namespace Tools.GameTypes.Story.StoryEvents
{
    /// <summary>
    /// A function of an object changes; the game does not act on these events.
    /// </summary>
    public class ObjectFunctionEventProperties : StoryEventProperties
    {
    }
}
