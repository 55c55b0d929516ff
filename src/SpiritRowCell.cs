/*
 * Fills its fixed cells in order from a slice of inventory data. Each visible cell gets its
 * selection state and its click handler from the PossessionSpiritUI that owns the list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One row of spirit cells in the possessed-spirit list.
/// </summary>
public class SpiritRowCell : MonoBehaviour
{
    public SpiritCell[] m_cells = new SpiritCell[0];

    public void Show(List<InventoryData> datas, PossessionSpiritUI possessionSpiritUI)
    {
        for (int i = 0; i < m_cells.Length; ++i)
        {
            SpiritCell cell = m_cells[i];
            if (!cell)
            {
                continue;
            }
            // For example, with five cells and three datas, the last two cells are hidden.
            InventoryData data = i < datas.Count ? datas[i] : null;
            cell.cacheGameObject.SetActive(data);
            if (data)
            {
                cell.Data = data;
                // Index is the position within this row, not within the whole list.
                cell.Index = i;
                cell.Show(data.Spirit);
                cell.SetSelect(possessionSpiritUI.SelectDatas.Contains(data));
                cell.OnClick = possessionSpiritUI.Select;
            }
        }
    }
}
