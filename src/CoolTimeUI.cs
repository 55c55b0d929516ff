/*
 * Cool-down bar: Play shows the object with a full bar, then each frame Update shrinks the time
 * left and the bar, and hides the object at zero.
 */
using UnityEngine;

/// <summary>
/// Cool-down overlay: a bar that empties over the given seconds and then hides.
/// </summary>
public class CoolTimeUI : RHMonoBehaviour
{
    public UIProgressBar m_progressBar;

    float m_duration;
    float m_remain;

    public void Play(int seconds)
    {
        m_duration = seconds;
        m_remain = seconds;
        cacheGameObject.SetActive(0 < seconds);
        if (m_progressBar)
        {
            m_progressBar.Set(1f);
        }
    }

    void Update()
    {
        // Play with zero or fewer seconds makes this return at once, so the division below never
        // meets a zero duration.
        if (m_remain <= 0f)
        {
            return;
        }
        m_remain -= Time.deltaTime;
        if (m_progressBar)
        {
            m_progressBar.Set(Mathf.Clamp01(m_remain / m_duration));
        }
        if (m_remain <= 0f)
        {
            cacheGameObject.SetActive(false);
        }
    }
}
