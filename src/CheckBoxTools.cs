/*
 * Keeps one of a set of check-box items selected and reports the new index through SelectCallback
 * when the choice changes.
 */
using UnityEngine;

public class CheckBoxTools : MonoBehaviour
{

    public CheckBoxItem[] m_checkBoxItems;
    public System.Action<int> SelectCallback;
    private CheckBoxItem m_selectItem;

    public int GetIndex
    {
        get
        {
            if (m_selectItem)
                return m_selectItem.Index;
            return 0;
        }
    }

    void Start()
    {
        for (int i = 0; i < m_checkBoxItems.Length; ++i)
        {
            // Each item learns its array position here, which SelectItem and onSelect then use as
            // that item's index.
            m_checkBoxItems[i].Index = i;
        }
    }

    public void SelectItem(int index)
    {
        for (int i = 0; i < m_checkBoxItems.Length; ++i)
        {
            if (i == index)
                m_checkBoxItems[i].Select();
            else
                m_checkBoxItems[i].Unselect();
        }
    }

    public void onSelect(CheckBoxItem item)
    {
        // Selecting the current item again returns early, so the callback fires only on a change.
        if (m_selectItem == item)
            return;

        m_selectItem = item;
        SelectItem(item.Index);

        if (SelectCallback != null)
            SelectCallback(item.Index);
    }
}
