using UnityEngine;

/// <summary>
/// Icon of an item or dragon row on its background.
/// </summary>
public class ItemIconUI : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UISprite m_bgSprite;

    public void Show(InventoryEntity data)
    {
        if (!data)
        {
            return;
        }
        if (m_iconSprite) m_iconSprite.spriteName = data.IconFileName;
        if (m_bgSprite && !string.IsNullOrEmpty(data.BGFileName)) m_bgSprite.spriteName = data.BGFileName;
    }
}
