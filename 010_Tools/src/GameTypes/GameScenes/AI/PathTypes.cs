namespace Tools.GameTypes.GameScenes.AI
{
    /// <summary>
    /// How a character walks its path after the last way point.
    /// </summary>
    public enum PathTypes
    {
        /// <summary>
        /// Starts again from the first way point.
        /// </summary>
        Loop,
        /// <summary>
        /// Stops at the last way point.
        /// </summary>
        NTimes,
        /// <summary>
        /// Walks the path back to the first way point, and so on.
        /// </summary>
        BackAndForth
    }
}
