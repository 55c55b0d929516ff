/*
 * Drives a countdown label. startTimer stores the end time and draws at once, and Update then
 * redraws after every interval seconds of frame time. refresh measures the rest against
 * Timef.time, clamps it at zero, and at zero stops and calls the finished callback. Set the
 * callback before startTimer, because an end time already past finishes during that first draw.
 */
using UnityEngine;
using System;

/// <summary>
/// Counts down to an end time on the server clock (Timef.time), writing the rest into its label every
/// interval seconds; the finished callback runs once when it reaches zero.
/// </summary>
public class TimerUI : RHMonoBehaviour
{
    public enum TextType
    {
        HHMMSS,
        MMSS,
    }

    public UILabel m_label;

    TextType m_textType = TextType.HHMMSS;
    DateTime m_endTime;
    float m_interval = 1f;
    float m_elapsed;
    bool m_isRunning;
    Action m_finishedCallback;

    public void setTextType(TextType textType)
    {
        m_textType = textType;
    }

    public void setFinishedCallback(Action callback)
    {
        m_finishedCallback = callback;
    }

    public void startTimer(DateTime endTime, float interval = 1f)
    {
        m_endTime = endTime;
        m_interval = interval;
        m_elapsed = 0f;
        m_isRunning = true;
        refresh();
    }

    public void stopTimer()
    {
        m_isRunning = false;
    }

    public void Reset()
    {
        m_isRunning = false;
        m_elapsed = 0f;
        if (m_label)
        {
            m_label.text = string.Empty;
        }
    }

    void Update()
    {
        if (!m_isRunning)
        {
            return;
        }
        m_elapsed += Time.deltaTime;
        if (m_elapsed >= m_interval)
        {
            // Setting this to zero instead of subtracting the interval drops the overshoot, so
            // redraws come slightly later than every interval.
            m_elapsed = 0f;
            refresh();
        }
    }

    void refresh()
    {
        TimeSpan remain = m_endTime - Timef.time;
        if (remain.TotalSeconds <= 0)
        {
            remain = TimeSpan.Zero;
        }
        if (m_label)
        {
            // HHMMSS keeps the total hours, so 27 h 5 min 9 s shows 27:05:09. MMSS folds the hours
            // into minutes and shows 1625:09.
            m_label.text = m_textType == TextType.HHMMSS
                ? string.Format("{0:00}:{1:00}:{2:00}", (int)remain.TotalHours, remain.Minutes, remain.Seconds)
                : string.Format("{0:00}:{1:00}", (int)remain.TotalMinutes, remain.Seconds);
        }
        if (remain == TimeSpan.Zero)
        {
            m_isRunning = false;
            if (m_finishedCallback != null)
            {
                m_finishedCallback();
            }
        }
    }
}
