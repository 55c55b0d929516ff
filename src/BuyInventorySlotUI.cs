/*
 * Fills a slot-purchase widget from DDUser's inventory slot info. While more slots can be bought,
 * it shows the next price with a currency icon in the normal object. Once isMax is set, it hides
 * the normal object and shows the max object instead.
 */
using UnityEngine;

public class BuyInventorySlotUI : MonoBehaviour {
    public UISprite m_iconSprite;
    public UILabel m_valueLabel;
    public AlignTools m_alignTools;
    public GameObject m_maxObject;
    public GameObject m_normalObject;

    private string[] m_iconFileNames = { "icon_gold", "icon_dia" };

    public void Show()
    {
        if (!DDUser.Instance.InventorySlotInfo.isMax)
        {
            if (m_iconSprite)
            {
                // The EnchantType value cast to int indexes m_iconFileNames, so it must be 0 or 1,
                // which picks icon_gold or icon_dia.
                m_iconSprite.spriteName = m_iconFileNames[(int)DDUser.Instance.InventorySlotInfo.EnchantType];
                // Width and height are reset to the atlas image's native size after every sprite
                // name change.
                m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
                m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            }

            if (m_valueLabel)
            {
                m_valueLabel.text = string.Format("{0}", DDUser.Instance.InventorySlotInfo.EnchantPrice);
            }
        }

        // The visibility toggles run in both states; when isMax is true, the icon and label keep
        // whatever they showed before.
        if(m_normalObject)
        {
            m_normalObject.SetActive(!DDUser.Instance.InventorySlotInfo.isMax);
        }
        if(m_maxObject)
        {
            m_maxObject.SetActive(DDUser.Instance.InventorySlotInfo.isMax);
        }
    }

    /// <summary>
    /// Re-runs the AlignTools layout and does nothing when none is assigned.
    /// </summary>
    public void OnChangeLang()
    {
        if(m_alignTools)
        {
            m_alignTools.SetAllign();
        }
    }
}
