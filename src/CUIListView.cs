using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Vertical list: one row per item from OnGetItemCount, made from m_ItemPrefab under m_ItemList and
/// filled through OnUpdateItem. Rows are kept and reused when the count changes.
/// </summary>
public class CUIListView : MonoBehaviour
{
    public delegate void UpdateItemDelegate(int index, GameObject go);
    public delegate int GetItemCountDelegate();

    public UpdateItemDelegate OnUpdateItem;
    public GetItemCountDelegate OnGetItemCount;

    public GameObject m_ItemList;
    public GameObject m_ItemPrefab;
    public float m_ItemHeight = 100f;

    List<CListViewItem> m_items = new List<CListViewItem>();

    public void Init()
    {
        Refresh();
    }

    public void Refresh()
    {
        int count = OnGetItemCount != null ? OnGetItemCount() : 0;
        Transform parent = m_ItemList ? m_ItemList.transform : transform;
        while (m_items.Count < count && m_ItemPrefab)
        {
            CListViewItem item = new CListViewItem();
            item.m_Index = m_items.Count;
            item.m_GameObject = Instantiate(m_ItemPrefab) as GameObject;
            item.m_GameObject.transform.parent = parent;
            item.m_GameObject.transform.localScale = Vector3.one;
            item.m_GameObject.transform.localPosition = new Vector3(0f, -item.m_Index * m_ItemHeight, 0f);
            m_items.Add(item);
        }
        for (int i = 0; i < m_items.Count; ++i)
        {
            bool active = i < count;
            m_items[i].m_GameObject.SetActive(active);
            if (active && OnUpdateItem != null)
            {
                OnUpdateItem(i, m_items[i].m_GameObject);
            }
        }
    }

    /// <summary>
    /// Back to the top of the list, then redraws.
    /// </summary>
    public void Reset()
    {
        if (m_ItemList)
        {
            m_ItemList.transform.localPosition = Vector3.zero;
        }
        Refresh();
    }
}
