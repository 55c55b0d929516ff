/// <summary>
/// Offers an advertisement for its reward; OK plays it through the opener's action, cancel
/// declines.
/// </summary>
public class AdvertisementConfirmPopup : PopupUI
{
    public UILabel m_descLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        AdvertisementConfirmPopupData data = popupData as AdvertisementConfirmPopupData;
        if (data && data.data != null && m_descLabel)
        {
            m_descLabel.text = LangPack.Get(string.Format("AdvertisementDesc_{0}", data.data.type));
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
