/*
 * Binds one row of inventory entries to a fixed array of InventoryCell slots, in the dictionary's
 * enumeration order.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryRowCell : MonoBehaviour {

    public InventoryCell[] m_cells;

    public void Show(Dictionary<int, InventoryData> dict)
    {
        int i = 0;
        foreach(var e in dict)
        {
            // Keys above the user's inventory size mark locked cells; for example, with size 20,
            // key 21 is extra. The dictionary must not hold more entries than m_cells.
            m_cells[i].setExtra(e.Key > DDUser.Instance.InventoryCount);

            // The cell's old entry is unlinked before the two-way link to the new one is made.
            if(m_cells[i].Data)
                m_cells[i].Data.ReleaseInventoryCell();
            m_cells[i].SetInventoryData(e.Value);
            e.Value.SetInventoryCell(m_cells[i]);

            m_cells[i].SetIndex(e.Key);
            ++i;
        }
    }

    public InventoryCell GetCell(int index)
    {
        if(index < m_cells.Length)
            return m_cells[index];
        return null;
    }
}
