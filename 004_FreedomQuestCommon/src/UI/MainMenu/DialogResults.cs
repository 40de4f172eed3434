/*
 * Yes or No answer from a dialog, internal to this assembly.
 */
using SyroZo.UI;

namespace FreedomQuest.Common.UI.MainMenu
{
    enum DialogResults
    {
        Yes,
        No
    }
}
