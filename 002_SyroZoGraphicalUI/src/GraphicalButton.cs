namespace SyroZo.GraphicalUI
{
    /// <summary>
    /// Represents a clickable button in a graphical form.
    /// </summary>
    class GraphicalButton
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public GraphicalButton()
        {
        }
    }
}
