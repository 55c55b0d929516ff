/// <summary>
/// Confirms a purchase paid with gold or diamonds. OK only runs the opener's action, which
/// closes the popup or keeps it open when the wealth is short.
/// </summary>
public class PurchaseConfirmPopup : PopupUI
{
    public UILabel m_titleLabel;
    public UILabel m_descLabel;
    public UILabel m_priceLabel;
    public UISprite m_priceIconSprite;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        PurchaseConfirmPopupData data = popupData as PurchaseConfirmPopupData;
        if (data)
        {
            if (m_titleLabel)
            {
                m_titleLabel.text = data.title;
            }

            if (m_descLabel)
            {
                m_descLabel.text = data.desc;
            }

            if (m_priceLabel)
            {
                m_priceLabel.text = string.Format("{0}", data.price);
            }

            if (m_priceIconSprite)
            {
                m_priceIconSprite.spriteName = data.priceType == PriceType.gold ? "shop_gold" : "shop_dia";
            }
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickConfirm()
    {
        if (m_okAction != null)
        {
            m_okAction();
        }
    }
}
