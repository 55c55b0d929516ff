/*
 * Fills a confirm popup from its data with a description, a diamond or gold price icon with the
 * amount, a tip and the OK button text, then passes everything to the base popup. The base class
 * stores the OK callback given here, and the confirm click handler runs it later.
 */
using UnityEngine;
using System;

#region CommonDiamondConfirmPopupData
public class CommonDiamondConfirmPopup : PopupUI
{
    public UILabel m_descLabel;
    public UILabel m_priceLabel;
    public UILabel m_tipLabel;

    public UISprite m_priceIconSprite;
    public AlignTools m_alignTools;


    public dhUIButton m_okButton;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        CommonDiamondConfirmPopupData data = popupData as CommonDiamondConfirmPopupData;
        // When popupData is not this data type, nothing is filled and only the base setup runs.
        if (data)
        {
            if (m_descLabel)
            {
                m_descLabel.text = data.desc;
            }

            if(m_priceIconSprite)
            {
                // Any price type other than diamond shows the gold icon.
                if (data.priceType == PriceType.diamond)
                {
                    m_priceIconSprite.spriteName = "icon_dia";
                }
                else
                {
                    m_priceIconSprite.spriteName = "icon_gold";
                }
            }
            if(m_priceLabel)
            {
                m_priceLabel.text = string.Format("{0}", data.price);
            }

            // This runs only after the icon sprite and the price text hold their new values.
            if(m_alignTools)
            {
                m_alignTools.SetAllign();
            }

            if(m_tipLabel)
            {
                m_tipLabel.text = data.tip;
            }
                
            if (m_okButton)
            {
                m_okButton.SetValue(data.okString);
            }
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    /// <summary>
    /// This only runs the stored OK callback, if one is set. It does not close the popup.
    /// </summary>
    public void onClickCofirm()
    {
        if (m_okAction != null)
        {
            m_okAction();
        }
    }
}
#endregion
