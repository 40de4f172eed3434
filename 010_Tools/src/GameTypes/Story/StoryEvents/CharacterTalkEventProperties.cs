namespace Tools.GameTypes.Story.StoryEvents
{
    /// <summary>
    /// The player talks to a character.
    /// </summary>
    public class CharacterTalkEventProperties : StoryEventProperties
    {
        /// <summary>
        /// Gets or sets the id of the character talked to.
        /// </summary>
        public string CharacterId { get; set; }
    }
}
