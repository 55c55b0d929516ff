/*
 * Base ranking tab that binds a CUIListView to overridable count and fill callbacks and sets the
 * sorting of its scroll panel. Show activates the object, then either wires the callbacks and runs
 * Init on the first call or Resets and springs back the list on later ones. It then applies the
 * given depth to the panel. Subclasses supply the data and may wrap Show around a server fetch.
 */
using UnityEngine;

public class RankingLayer : RHMonoBehaviour
{
    [Header("Scroll View")]
    public CUIListView m_ListView;
    public UIScrollView m_scrollView;

    /// <summary>
    /// Chooses between the first-time Init and the later Reset in Show.
    /// </summary>
    bool isInit = false;

    public virtual void OnUpdateItem(int index, GameObject go)
    {

    }

    public virtual int OnGetItemCount()
    {
        return 0;
    }

    public virtual void Show(int depth)
    {
        cacheGameObject.SetActive(true);

        if(null != m_ListView)
        {
            if(isInit)
            {
                m_ListView.Reset();

                if (null != m_ListView && null != m_ListView.m_ItemList)
                {
                    // Springs the item list back to local position zero at strength 8 after the
                    // Reset.
                    SpringPanel.Begin(m_ListView.m_ItemList, new Vector3(0.0f, 0.0f, 0.0f), 8.0f);
                }
            }
            else
            {
                isInit = true;
                m_ListView.OnUpdateItem = OnUpdateItem;
                m_ListView.OnGetItemCount = OnGetItemCount;
                m_ListView.Init();
            }
        }

        SetScrollViewDepth(depth);
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }

    public void SetScrollViewDepth(int depth)
    {
        // Depth is applied only when both the scroll view and its panel exist, and the same value
        // is set as sortingOrder and as panel depth.
        if (m_scrollView && m_scrollView.panel)
        {
            m_scrollView.panel.sortingOrder = depth;
            m_scrollView.panel.depth = depth;
        }
    }

    public virtual void Refresh()
    {
        if (null != m_ListView)
        {
            m_ListView.Refresh();
        }
    }

    public virtual void Clear()
    {

    }
}
