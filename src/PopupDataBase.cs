/// <summary>
/// Base of the parameter objects a popup is opened with. Tested as a bool by the popups.
/// </summary>
public class PopupData
{
    public static implicit operator bool(PopupData data)
    {
        return (object)data != null;
    }
}
