/*
 * Fills a fixed row of holding cells from a list. Positions past the list's length are shown as
 * empty slots instead of being hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragonDispositionHoldRowCell : MonoBehaviour
{
    public DragonDispositionHoldCell[] m_cells;

    public void Show(List<InventoryData> list, DragonDispositionPopup popup)
    {
        for (int i = 0; i < m_cells.Length; ++i)
        {
            if (i < list.Count)
                m_cells[i].Show(list[i], popup);
            else
                m_cells[i].Show(null, popup);
        }
    }

    /// <summary>
    /// index에 해당하는 셀을 리턴한다.
    /// </summary>
    public DragonDispositionHoldCell GetCell(int index)
    {
        // Returns null for an index at or beyond the row's length.
        if (index < m_cells.Length)
            return m_cells[index];

        return null;
    }

}
