using UnityEngine;
using System;

/// <summary>
/// Label whose number rolls from one value to another over a short time.
/// </summary>
public class dzLabelRolling : MonoBehaviour
{
    public const float ROLLING_TIME = 0.5f;

    public UILabel m_label;
    public Action finishedCallback;

    int m_from;
    int m_to;
    float m_time = -1f;

    public void InitValue(int from, int to)
    {
        m_time = -1f;
        m_to = to;
        setText(to);
    }

    /// <summary>
    /// Rolls from the shown value to value; the first argument is a delay index kept for callers.
    /// </summary>
    public void MoveToTime(int index, int value)
    {
        m_from = m_to;
        m_to = value;
        m_time = 0f;
    }

    void Update()
    {
        if (m_time < 0f)
        {
            return;
        }
        m_time += Time.deltaTime;
        float t = Mathf.Clamp01(m_time / ROLLING_TIME);
        setText((int)Mathf.Lerp(m_from, m_to, t));
        if (1f <= t)
        {
            m_time = -1f;
            if (finishedCallback != null)
            {
                finishedCallback();
            }
        }
    }

    void setText(int v)
    {
        if (m_label)
        {
            m_label.text = string.Format("{0:#,0}", v);
        }
    }
}
