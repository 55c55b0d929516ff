/*
 * Holds the spirit to level up and a related popup.
 */
using Facebook.Unity;

public class SpiritLevelUpPopupData : PopupData
{
    public Spirit spirit;
    public PopupUI popup;

    public SpiritLevelUpPopupData(Spirit sp, PopupUI popup)
    {
        spirit = sp;
        this.popup = popup;
    }
}
