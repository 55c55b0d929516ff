/*
 * Shows a short notice that closes itself one second after being set up. Its data comes in two
 * forms: a text message with a localized notice title, or a titled item reward with an icon and an
 * amount. The popup shows either the text label or the item block according to the data type,
 * never both.
 */
using UnityEngine;
using System;

#region CommonMessagePopupData
public class CommonMessagePopupData : PopupData
{
    public enum Type
    {
        Desc,
        Item
    }
    public Type type { get; protected set; }
    public string title { get; protected set; }
    public string text { get; protected set; }
    public int itemID { get; protected set; }
    public int value { get; protected set; }

    /// <summary>
    /// In the text form, itemID and value stay 0.
    /// </summary>
    public CommonMessagePopupData(string text)
    {
        this.type = Type.Desc;
        this.text = text;
        this.title = LangPack.Get("Notice");
    }

    /// <summary>
    /// In the item form, text stays unset, and the popup hides the text label for this type.
    /// </summary>
    public CommonMessagePopupData(string title, int itemid, int v)
    {
        this.title = title;
        this.type = Type.Item;
        itemID = itemid;
        value = v;
    }
}
#endregion

#region CommonMessagePopup
public class CommonMessagePopup : PopupUI
{
    public UILabel m_title;
    public UILabel m_label;
    public GameObject m_itemObject;
    public UISprite m_itemIconSprite;
    public UILabel m_itemValueLabel;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        CommonMessagePopupData data = popupData as CommonMessagePopupData;
        if (data)
        {
            if(m_title)
            {
                m_title.text = data.title;
            }

            if (m_label)
            {
                m_label.cachedGameObject.SetActive(data.type == CommonMessagePopupData.Type.Desc);
                if (data.type == CommonMessagePopupData.Type.Desc)
                {
                    m_label.text = data.text;
                }
            }

            if(m_itemObject)
            {
                m_itemObject.SetActive(data.type == CommonMessagePopupData.Type.Item);
            }

            if (data.type == CommonMessagePopupData.Type.Item)
            {
                ItemData itemData = ItemTable.GetData(data.itemID);
                if (itemData && m_itemIconSprite)
                {
                    m_itemIconSprite.spriteName = itemData.IconFileName;
                    // Sizes the icon widget to the atlas sprite's own width and height, so each
                    // item icon shows at its native size.
                    m_itemIconSprite.width = m_itemIconSprite.GetAtlasSprite().width;
                    m_itemIconSprite.height = m_itemIconSprite.GetAtlasSprite().height;
                }

                if(m_itemValueLabel)
                {
                    m_itemValueLabel.text = string.Format("{0}", data.value);
                }
            }
        }

        // Auto-closes after one second by calling HideUI by name. This is scheduled even when the
        // data cast fails.
        Invoke("HideUI", 1.0f);
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
#endregion
