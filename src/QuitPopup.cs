/// <summary>
/// Asks before quitting; OK runs the quit action it was opened with, cancel only closes.
/// </summary>
public class QuitPopup : PopupUI
{
}
