using SyroZo.UI;
using SyroZo.UI.Forms;

namespace SyroZo.GraphicalUI
{
    /// <summary>
    /// Base class for forms that can use graphical content (e.g. in-game UIs).
    /// </summary>
    public class GraphicalForm
    {
        /// <summary>
        /// The default constructor.
        /// </summary>
        public GraphicalForm()
        {
        }
    }
}
