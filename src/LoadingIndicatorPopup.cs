/// <summary>
/// Covers the title screen while the login and the player data load; TitleUI hides it.
/// </summary>
public class LoadingIndicatorPopup : PopupUI
{
}
