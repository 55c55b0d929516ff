/*
 * Shows one item in the extra-drop detail list with its icon and name.
 */
using UnityEngine;

public class ExtraDropItemsDetailCell : RHMonoBehaviour
{
    public SimpleItemUI m_simpleItemUI;
    public UILabel m_nameLabel;
    


    private Status m_status = Status.Hide;
    public Status status
    {
        get
        {
            return m_status;
        }
    }

    public enum Status
    {
        Show,
        Hide,
    }
    public void Show(ItemData itemData)
    {
        // A null item leaves visibility and status unchanged. Callers use Hide to clear a slot.
        if (itemData)
        {
            m_status = Status.Show;
            cacheGameObject.SetActive(true);
            if (m_simpleItemUI)
                m_simpleItemUI.Show(itemData);
            if (m_nameLabel)
                m_nameLabel.text = itemData.name;
        }
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
        m_status = Status.Hide;
    }
}
