using UnityEngine;

/// <summary>
/// Distance meter of the stage: the wave count with its unit ("M" or "F").
/// </summary>
public class StageMeterUI : MonoBehaviour
{
    public UILabel m_valueLabel;

    public void Show(int value, string unit)
    {
        if (m_valueLabel)
        {
            m_valueLabel.text = string.Format("{0:#,0}{1}", value, unit);
        }
    }
}
