/*
 * A confirmation dialog box that adds nothing to its base except passing it two fixed string keys.
 */
using SyroZo.UI;

using FreedomQuest.Common.Services;

namespace FreedomQuest.Common.UI.MainMenu
{
    internal class NewGameConfirmationDialogBox : ConfirmationDialogBox
    {
        public NewGameConfirmationDialogBox(GameServices gameServices)
            : base(gameServices, "UI_DialogBox_NewGameTitle",
            "UI_DialogBox_NewGameBody")
        {
        }
    }
}
