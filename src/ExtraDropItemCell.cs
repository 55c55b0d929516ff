/*
 * Shows one extra-drop item icon, and a click toggles the owning UI's detail view.
 */
using UnityEngine;

public class ExtraDropItemCell : RHMonoBehaviour
{
    public SimpleItemUI m_simpleItemUI;

    private ExtraDropItemsUI ExtraDropItemsUI = null;
    private Status m_status = Status.Hide;
    public Status status
    {
        get
        {
            return m_status;
        }
    }

    public enum Status
    {
        Show,
        Hide,
    }
    public void Show(ItemData itemData, ExtraDropItemsUI extraDropItemsUI)
    {
        this.ExtraDropItemsUI = extraDropItemsUI;
        // A null item still stores the UI reference, but it leaves the cell's visibility and
        // status unchanged.
        if (itemData)
        {
            cacheGameObject.SetActive(true);
            m_status = Status.Show;
            if (m_simpleItemUI)
                m_simpleItemUI.Show(itemData);
        }        
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
        m_status = Status.Hide;
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        // The owning UI controls the detail panel, and this cell only forwards the click.
        if (this.ExtraDropItemsUI)
            this.ExtraDropItemsUI.ToggleDetail();
    }
}
