/*
 * Shows one spirit in a switch scroll cell, or the empty placeholder when there is none. The
 * selection mark appears only for a spirit that is present and selected.
 */
using UnityEngine;

/// <summary>
/// Spirit card of the evolve popup's switch scroll view.
/// </summary>
public class SwitchScrollSpiritCell : GenericSwitchScrollCell
{
    public SpiritInfoUI m_spiritInfoUI;
    public GameObject m_selectObject;
    public GameObject m_emptyObject;

    public void Show(Spirit spirit, bool isSelect)
    {
        if (m_emptyObject) m_emptyObject.SetActive(!spirit);
        if (m_spiritInfoUI)
        {
            m_spiritInfoUI.gameObject.SetActive(spirit);
            m_spiritInfoUI.Show(spirit);
        }
        if (m_selectObject) m_selectObject.SetActive(spirit && isSelect);
    }
}
