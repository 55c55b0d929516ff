/*
 * Radio-style group over dhUIButton instances: the selected button is shown enabled and all others
 * locked through their Enabled property. Clicks arrive through onClick, which fires OnClick, then
 * selects the matching button and fires OnChange.
 */
using System;
using UnityEngine;
public class dhToggleButtonsB : RHMonoBehaviour {
    private bool m_enabled = true;
    public dhUIButton[] m_buttons;
    /// <summary>
    /// Starts at 0, so before any SetSelectIndex, a click on the first button counts as already
    /// selected.
    /// </summary>
    private int m_selectIndex;
    public Action<int> OnChange;
    public Action OnClick;
    public bool isEqualTouch;
    public bool Enabled {
        get {
            return m_enabled;
        }
        set {
            m_enabled = value;
        }
    }
    /// <summary>
    /// Sets the selection and restyles the buttons without firing OnChange.
    /// </summary>
    public void SetSelectIndex(int v) {
        m_selectIndex = v;
        update();
    }
    private void update() {
        for (int i = 0; i < m_buttons.Length; i++) {
            m_buttons[i].Enabled = m_selectIndex == i;
        }
    }
    private void select(int index) {
        m_selectIndex = index;
        update();
        if (OnChange != null) {
            OnChange(index);
        }
    }
    public void onClick(dhUIButton button) {
        // The sound plays even when the group is disabled.
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        if (!Enabled) {
            return;
        }
        if (OnClick != null) {
            OnClick();
        }
        for (int i = 0; i < m_buttons.Length; i++) {
            if (button == m_buttons[i]) {
                // isEqualTouch lets a click on the already-selected button fire OnChange again. A
                // button not found in m_buttons causes no selection.
                if (isEqualTouch || m_selectIndex != i) {
                    select(i);
                }
                break;
            }
        }
    }
}
