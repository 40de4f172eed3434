namespace FreedomQuest.Common.UI.MainMenu
{
    using FreedomQuest.Common.Services;

    /// <summary>
    /// A dialog box that asks the player whether to exit the game.
    /// </summary>
    internal class ExitGameConfirmationDialogBox : ConfirmationDialogBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExitGameConfirmationDialogBox"/> class.
        /// </summary>
        /// <param name="gameServices">The game services.</param>
        public ExitGameConfirmationDialogBox(GameServices gameServices)
            : base(gameServices, "UI_DialogBox_ExitTitle", "UI_DialogBox_ExitBody")
        {
        }
    }
}
