using SyroZo.UI;
using SyroZo.UI.Controls;

namespace FreedomQuest.Common.UI.MainMenu
{
    /// <summary>
    /// Answers to a yes/no menu dialog.
    /// </summary>
    enum DialogResults
    {
        Yes,
        No
    }
}
