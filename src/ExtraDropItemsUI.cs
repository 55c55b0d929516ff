using UnityEngine;

/// <summary>
/// Extra drop of an element stage (the stage element's material item), with a detail row toggled by a tap.
/// </summary>
public class ExtraDropItemsUI : RHMonoBehaviour
{
    public ExtraDropItemCell m_cell;
    public ExtraDropItemsDetailCell m_detailCell;

    ItemData m_itemData;

    public void Show(StageData stageData)
    {
        m_itemData = stageData && !stageData.isPVP && stageData.UseElemental != Elemental.None ? ItemTable.GetData(ItemType.Element, stageData.UseElemental) : null;
        cacheGameObject.SetActive(m_itemData);
        if (m_cell)
        {
            m_cell.Hide();
            m_cell.Show(m_itemData, this);
        }
        if (m_detailCell)
        {
            m_detailCell.Hide();
        }
    }

    public void ToggleDetail()
    {
        if (m_detailCell && m_itemData)
        {
            if (m_detailCell.status == ExtraDropItemsDetailCell.Status.Show)
            {
                m_detailCell.Hide();
            }
            else
            {
                m_detailCell.Show(m_itemData);
            }
        }
    }
}
