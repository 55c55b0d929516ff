using UnityEngine;
using System;

/// <summary>
/// On/off switch: a tap flips it and raises OnChange with the new state.
/// </summary>
public class SwitchButton : MonoBehaviour
{
    public GameObject m_onObject;
    public GameObject m_offObject;

    public event Action<bool> OnChange;

    bool m_isOn;

    public void Set(bool isOn)
    {
        m_isOn = isOn;
        if (m_onObject) m_onObject.SetActive(isOn);
        if (m_offObject) m_offObject.SetActive(!isOn);
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        Set(!m_isOn);
        if (OnChange != null)
        {
            OnChange(m_isOn);
        }
    }
}
