/*
 * Shows one dragon slot in the collection popup. Show stores the dragon and the popup, then asks
 * the popup whether the dragon is collected, what its collection enchant is and whether it is the
 * selected one. It also turns on a reward badge from the user's collection record. A click hands
 * the cell back to the popup, which handles selection.
 */
using UnityEngine;

public class CollectionCell : RHMonoBehaviour
{
    public SimpleUnitIconUI m_simpleUnitIconUI;
    public GameObject m_badgeObject;

    private DragonData m_data = null;
    public DragonData Data
    {
        get
        {
            return m_data;
        }
    }

    private CollectionPopup m_popup = null;

    public void Show(DragonData data, CollectionPopup popup)
    {
        cacheGameObject.SetActive(true);

        m_data = data;
        m_popup = popup;

        // With no popup or no data, only the stored references change, and the icon, selection and
        // badge keep their previous state.
        if (m_popup && data)
        {
            bool isCollect = m_popup.isDragonCollect(data.id);

            if (m_simpleUnitIconUI)
                m_simpleUnitIconUI.Show(data, !isCollect, m_popup.GetDragonCollectEnchant(data.id));

            // Selection is re-derived from the popup on every Show, so a reused cell never keeps
            // another dragon's highlight.
            if (m_popup.SelectDragonID == data.id)
                Select();
            else
                Unselect();

            if (m_badgeObject)
            {
                bool isReward = false;
                // The badge appears only when a collection record exists for this id and that
                // record reports a claimable reward. With no record, the badge is hidden.
                if (DDUser.Instance.DragonCollects.ContainsKey(data.id))
                {
                    DragonCollect collect = DDUser.Instance.DragonCollects[data.id];
                    isReward = collect.ValidReward();
                }

                m_badgeObject.SetActive(isReward);
            }
        }
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }

    public void Select()
    {
        if (m_simpleUnitIconUI)
            m_simpleUnitIconUI.SetVisibleSelect(true);
    }

    public void Unselect()
    {
        if (m_simpleUnitIconUI)
            m_simpleUnitIconUI.SetVisibleSelect(false);
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        if (m_popup)
            m_popup.Select(this);
    }
}
