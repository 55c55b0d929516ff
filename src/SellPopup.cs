/*
 * Confirmation popup for selling an inventory object, which may be an item, a unit or a spirit. It
 * shows the object's name in the description, either an item cell with its count or a unit icon,
 * and the total price. The sell button defers to the base OK handling.
 */
using UnityEngine;

public class SellPopupData : PopupData
{
    public InventoryObject Data;
    public SellPopupData(InventoryObject obj)
    {
        Data = obj;
    }
}

public class SellPopup : PopupUI
{
    public UILabel m_countLabel;
    public UILabel m_priceLabel;
    public UILabel m_descLabel;
    public GameObject m_itemObject;
    public GameObject m_unitObject;
    public UISprite m_unitIconSprite;
    public AlignTools m_priceAlignTools;

    public SimpleItemUI m_simpleItemUI;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if(popupData as SellPopupData != null)
        {
            SellPopupData data = popupData as SellPopupData;

            // A Unit payload supplies its own name and icon; other objects use their Data entry.
            Unit uData = data.Data as Unit;

            if(m_descLabel)
                m_descLabel.text = string.Format(LangPack.Get("SellPopupDesc"), (uData ? uData.UnitData.name : data.Data.Data.name));

            // The item area shows when the object has ItemData, and the unit area shows when it
            // has UnitData or SpiritData.
            if(m_itemObject)
                m_itemObject.SetActive(data.Data.ItemData);

            if(m_unitObject)
                m_unitObject.SetActive(data.Data.UnitData || data.Data.SpiritData);

            if(data.Data.ItemData)
            {
                if(m_simpleItemUI)
                    m_simpleItemUI.Show(data.Data.ItemData);

                if(m_countLabel)
                    m_countLabel.text = string.Format("{0}", data.Data.count);
            }
            else if(data.Data.UnitData || data.Data.SpiritData)
                Util.SetUISpriteFileName(m_unitIconSprite, (uData ? uData.IconFileName : data.Data.Data.IconFileName));

            // Items are priced as the per-piece price times the count, e.g. price 50 and count 3
            // show 150. Units and spirits show their single price.
            if(m_priceLabel)
                m_priceLabel.text = string.Format("{0}", (data.Data.ItemData ? data.Data.Data.Price * data.Data.count : data.Data.Data.Price));

            // Re-aligns the price row after its text has changed.
            if(m_priceAlignTools)
                m_priceAlignTools.SetAllign();
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickSell()
    {
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);
        // Plays the purchase-button sound, then continues through the base OK path.
        OnClickOK();
    }
}
