/*
 * Fills a fixed row of collection cells from a list. Positions past the list's length are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectionRowCell : RHMonoBehaviour
{
    public CollectionCell[] m_cells;

    public void Show(List<DragonData> list, CollectionPopup popup)
    {
        cacheGameObject.SetActive(true);

        for (int i = 0; i < m_cells.Length; ++i)
        {
            if (i < list.Count)
                m_cells[i].Show(list[i], popup);
            else
                m_cells[i].Hide();
        }
    }
}
