/*
 * Shows one event-calendar entry: a daily time window, localized content text with the event's
 * rate filled in, and a highlight when the current time falls inside the window. The current time
 * is taken nine hours ahead of UTC.
 */
using Lorneren;
using System;
using UnityEngine;

public class CalendarCell : RHMonoBehaviour
{
    public UILabel m_timeLabel;
    public UILabel m_contentLabel;
    public GameObject m_selectObject;

    public void Show(Lorneren.Event e)
    {
        DateTime now = Timef.time.ToUniversalTime().AddHours(9);

        // The window needs both a start hour and an end hour. With fewer values, only the content
        // label is set.
        if (1 < e.values.Count)
        {
            DateTime startTimeOfDay = new DateTime(now.Year, now.Month, now.Day, e.values[0], 0, 0);
            float f = (float)e.values[1] / 24;
            // The end hour wraps modulo 24 and adds whole days. For example, 26 gives f ≈ 1.08, so
            // the end is 02:00 tomorrow. The label then prints 24 for the end hour because f is at
            // least 1.
            DateTime endTimeOfDay = new DateTime(now.Year, now.Month, now.Day, e.values[1] % 24, 0, 0).AddDays((float)(Mathf.FloorToInt(f)));

            if (m_timeLabel)
                m_timeLabel.text = string.Format("{0:D2}:{1:D2}~{2:D2}:{3:D2}",
                    startTimeOfDay.Hour,
                    startTimeOfDay.Minute,
                    1f <= f ? 24 : endTimeOfDay.Hour,
                    endTimeOfDay.Minute);

            if (m_selectObject)
                m_selectObject.SetActive(startTimeOfDay <= now && endTimeOfDay > now);
        }

        if (m_contentLabel)
            m_contentLabel.text = string.Format(LangPack.Get(string.Format("EventCalendar_{0}", e.type.ToString())), e.Rate);
    }
}
