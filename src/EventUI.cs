/*
 * Keeps a pool of EventCell objects instantiated from a prefab under a parent transform. Start
 * pre-creates two cells. GetCacheCell returns the first pooled cell not in the Show state and
 * otherwise creates a new one. The cached transform and gameObject properties fetch the component
 * on first read and reuse it after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventUI : UI_Singleton<EventUI>
{
    public GameObject m_cellitem;
    public GameObject m_titleObject;
    public Transform m_parent;
    public UIGrid m_grid;

    /// <summary>
    /// The protected setter lets subclasses replace the cached value.
    /// </summary>
    public Transform cacheTransform
    {
        get
        {
            if (m_cacheTransform == null)
                m_cacheTransform = transform;
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }

    public GameObject cacheGameObject
    {
        get
        {
            if (m_cacheGameObject == null)
                m_cacheGameObject = gameObject;
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    private Transform m_cacheTransform = null;
    private GameObject m_cacheGameObject = null;

    List<EventCell> m_cells = new List<EventCell>();

    // Use this for initialization
    void Start() {
        // Both pre-built cells start inactive, as CreateCacheCell hides them.
        for(int i = 0; i < 2; i++)
        {
            m_cells.Add(CreateCacheCell());
        }
    }

    public void Refresh()
    {
    }

    private EventCell GetCacheCell()
    {
        // Scans in list order, so the earliest cell not in Show is reused.
        for(int i = 0; i < m_cells.Count; i++)
        {
            if (m_cells[i].status != EventCell.Status.Show)
                return m_cells[i];
        }
        return CreateCacheCell();
    }

    private EventCell CreateCacheCell()
    {
        // Returns null when the prefab or parent is unset, or when the instance has no EventCell
        // component.
        if (m_cellitem != null && m_parent != null)
        {
            GameObject go = Instantiate(m_cellitem);
            if (go != null)
            {
                EventCell itemCell = go.GetComponent<EventCell>();
                if (itemCell != null)
                {
                    // New cells are hidden, parented under m_parent, and reset to zero local
                    // position and unit local scale.
                    itemCell.cacheGameObject.SetActive(false);
                    itemCell.cacheTransform.parent = m_parent;
                    itemCell.cacheTransform.localPosition = Vector3.zero;
                    itemCell.cacheTransform.localScale = Vector3.one;
                }
                return itemCell;
            }
        }
        return null;
    }
}
