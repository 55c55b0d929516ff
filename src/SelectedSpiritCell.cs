/*
 * One slot among the selected spirits. It tracks its InventoryData, index and Show or Hide status
 * and mirrors them in a SimpleSpiritUI. Clicking the slot asks SelectedSpiritsUI to unselect its
 * data, then empties the slot.
 */
using UnityEngine;

public class SelectedSpiritCell : RHMonoBehaviour{

    public SelectedSpiritsUI m_selectedSpiritsUI;
    public SimpleSpiritUI m_simpleSpiritUI;

    InventoryData m_data;
    public InventoryData Data { get { return m_data; } }
    [HideInInspector] public int Index { get; protected set; }
    [HideInInspector] public CellStatus cellStats = CellStatus.Hide;

    public void SetIndex(int v) {
        Index = v;
    }

    public void Show(InventoryData data)
    {
        cellStats = CellStatus.Show;
        m_data = data;
        if (m_simpleSpiritUI) {
            // data must not be null, because its Spirit is read without a check.
            m_simpleSpiritUI.Show(data.Spirit);
        }
    }

    public void Hide()
    {
        cellStats = CellStatus.Hide;
        m_data = null;
        if (m_simpleSpiritUI)
        {
            m_simpleSpiritUI.Hide();
        }
    }

    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        cellStats = CellStatus.Hide;
        if (m_data != null && m_selectedSpiritsUI) {
            // UnSelect runs before m_data is cleared because it receives that data.
            m_selectedSpiritsUI.UnSelect(m_data);
        }
        m_data = null;

        if (m_simpleSpiritUI) {
            m_simpleSpiritUI.Hide();
        }
    }
}
