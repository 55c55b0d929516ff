/*
 * Fills a fixed set of HUD cells with the first events in DDUser's list. A cell is hidden when it
 * has no event, when its event tests false, or when the list is null.
 */
using UnityEngine;

/// <summary>
/// Today's events on the HUD, one CalendarCell each.
/// </summary>
public class EventCalendarUI : MonoBehaviour
{
    public CalendarCell[] m_cells = new CalendarCell[0];

    public void Init()
    {
        var events = DDUser.Instance.Events;
        for (int i = 0; i < m_cells.Length; ++i)
        {
            if (!m_cells[i])
            {
                continue;
            }
            // With three cells and two events, cells 0 and 1 show and cell 2 is hidden. Unassigned
            // cells are skipped and keep their current state.
            bool show = events != null && i < events.Count && events[i];
            m_cells[i].cacheGameObject.SetActive(show);
            if (show)
            {
                m_cells[i].Show(events[i]);
            }
        }
    }
}
