using UnityEngine;

/// <summary>
/// Label whose text is already localized by the caller.
/// </summary>
public class LocalizeLabel : MonoBehaviour
{
    public UILabel m_label;

    public string text
    {
        get { return m_label ? m_label.text : string.Empty; }
        set
        {
            if (m_label)
            {
                m_label.text = value;
            }
        }
    }
}
