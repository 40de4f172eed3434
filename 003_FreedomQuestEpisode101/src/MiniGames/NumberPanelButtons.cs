/*
 * Seven numbered panel buttons plus an accept button; HearingRing maps the numbered ones to
 * colours.
 */
namespace FreedomQuest.Episode101.MiniGames
{
    enum NumberPanelButtons
    {
        Button0,
        Button1,
        Button2,
        Button3,
        Button4,
        Button5,
        Button6,
        ButtonAccept
    }
}
