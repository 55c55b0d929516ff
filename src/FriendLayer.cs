/*
 * Base for a friends panel that binds a CUIListView to overridable item-count and item-fill
 * callbacks and keeps a count label in step with the list. Show activates the object. Its first
 * call wires the callbacks and runs Init, and later calls Reset the list and spring it back to the
 * origin. Subclasses supply the data by overriding OnGetItemCount, OnUpdateItem and
 * UpdateCountText.
 */
using UnityEngine;

public class FriendLayer : RHMonoBehaviour
{
    public UILabel m_countLabel;
    public GameObject m_emptyObject;
    public CUIListView m_ListView;

    /// <summary>
    /// Set on the first Show that finds a list view, so the callbacks are assigned and Init runs
    /// only once; every later Show takes the Reset path.
    /// </summary>
    bool isInit = false;
    

    public virtual void OnUpdateItem(int index, GameObject go)
    {

    }

    public virtual int OnGetItemCount()
    {
        return 0;
    }

    public void Show()
    {
        cacheGameObject.SetActive(true);

        if (null != m_ListView)
        {
            if (isInit)
            {
                m_ListView.Reset();
                UpdateCountText();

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
                UpdateCountText();
            }
        }
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }

    public virtual void UpdateCountText()
    {

    }

    public virtual void Refresh()
    {
        if (null != m_ListView)
        {
            m_ListView.Refresh();
        }

        UpdateCountText();
    }

    public virtual void Clear()
    {

    }
}
