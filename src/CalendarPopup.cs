/*
 * Mirrors DDUser.Instance.Events into a pool of CalendarCell instances under the grid. New cells
 * are created only when the event list is longer than the pool. Cells are reused on later
 * refreshes, and extra cells are hidden rather than destroyed. An empty-state object shows while
 * there are no events.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lists the running events, one CalendarCell each.
/// </summary>
public class CalendarPopup : PopupUI
{
    public GameObject m_cellItem;
    public UIGrid m_grid;
    public GameObject m_emptyObject;

    List<CalendarCell> m_cells = new List<CalendarCell>();

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        Refresh();
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        List<Lorneren.Event> events = DDUser.Instance.Events;
        for (int i = 0; i < events.Count; i++)
        {
            // The pool grows one cell for each missing index, so five events with three pooled
            // cells create two more.
            if (m_cells.Count <= i)
            {
                GameObject go = Instantiate(m_cellItem) as GameObject;
                // When no grid is assigned, cells are parented to the popup itself. The scale is
                // reset after the new parent is set.
                go.transform.parent = m_grid ? m_grid.transform : transform;
                go.transform.localScale = Vector3.one;
                m_cells.Add(go.GetComponent<CalendarCell>());
            }
            m_cells[i].gameObject.SetActive(true);
            m_cells[i].Show(events[i]);
        }

        for (int i = events.Count; i < m_cells.Count; i++)
        {
            m_cells[i].gameObject.SetActive(false);
        }

        if (m_emptyObject)
        {
            m_emptyObject.SetActive(events.Count == 0);
        }

        if (m_grid)
        {
            // Repositioning happens after the visibility changes, so the grid lays out the cells
            // in their new state.
            m_grid.Reposition();
        }
        base.Refresh();
    }
}
