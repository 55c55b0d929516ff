using UnityEngine;

/// <summary>
/// Base of the inventory and quick-slot cells: shows the slot (InventoryData) it is bound to, with the
/// item icon, count and lock overlay; subclasses add their own overlays in _setLayout.
/// </summary>
public class AbstractInventoryCell : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_countLabel;
    public GameObject m_lockObject;

    protected InventoryData m_data;

    InventoryObject m_countObject;

    public InventoryData Data { get { return m_data; } }

    public int Index { get; set; }

    public Vector3 iconScale = Vector3.one;

    public bool isLock { get; protected set; }

    public void SetInventoryData(InventoryData data)
    {
        m_data = data;
        Show(data ? data.Data : null);
    }

    public virtual void Show(InventoryObject data)
    {
        if (!m_data)
        {
            m_data = new InventoryData(Index);
        }
        m_data.Data = data;
        if (m_countObject != data)
        {
            if (m_countObject) m_countObject.ChangeCount -= onChangeCount;
            if (data) data.ChangeCount += onChangeCount;
            m_countObject = data;
        }
        _setLayout();
    }

    void onChangeCount(int count)
    {
        if (m_countLabel)
        {
            m_countLabel.text = string.Format("{0}", count);
        }
    }

    public void Refresh()
    {
        _setLayout();
    }

    public virtual void Select()
    {
    }

    public virtual void Unselect()
    {
    }

    public virtual void Remove()
    {
        if (m_data)
        {
            m_data.Data = null;
        }
        _setLayout();
    }

    public virtual void onClick()
    {
    }

    public void Lock(bool isLock)
    {
        this.isLock = isLock;
        if (m_lockObject)
        {
            m_lockObject.SetActive(isLock);
        }
    }

    /// <summary>
    /// Items show their icon at iconScale; dragons and spirits are drawn by the subclass.
    /// </summary>
    protected virtual void _setLayout()
    {
        InventoryObject obj = m_data ? m_data.Data : null;
        Item item = obj ? obj as Item : null;
        if (m_iconSprite)
        {
            m_iconSprite.cachedGameObject.SetActive(item);
            if (item)
            {
                m_iconSprite.spriteName = item.ItemData.IconFileName;
                m_iconSprite.cachedTransform.localScale = iconScale;
            }
        }
        if (m_countLabel)
        {
            m_countLabel.text = obj ? string.Format("{0}", obj.count) : string.Empty;
        }
    }
}
