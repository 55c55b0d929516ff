/*
 * Shows one placement slot in the dragon disposition popup. Show swaps the slot's event
 * subscriptions from the old dragon to the new one, then calls Refresh to redraw the grade
 * background, element icon, enchant, portrait and death overlay. Death, enchant and revival events
 * call Refresh again, so the slot tracks the live dragon. OnDestroy removes the subscriptions.
 * Clicks go to the popup or open a simple info popup.
 */
using UnityEngine;

public class DragonDispositionCell : MonoBehaviour
{
    [HideInInspector]
    public int index { get; protected set; }

    public UILabel m_enchantLabel;
    public UISprite m_dragonIconSprite;
    public UISprite m_elementalSprite;
    public UISprite m_colorBgSprite;
    public GameObject m_infoObject;
    public GameObject m_selectObject;
    public GameObject m_deathObject;

    private DragonDispositionPopup m_popup = null;
    public void SetDragonDispositionPopup(DragonDispositionPopup popup)
    {
        m_popup = popup;
    }

    public void SetIndex(int index)
    {
        this.index = index;
    }

    private Unit m_dragon = null;
    public Unit Dragon
    {
        get
        {
            return m_dragon;
        }
    }

    /// <summary>
    /// When false, the element icon always uses the normal colour variant, whatever the stage's
    /// element.
    /// </summary>
    private bool m_enalbedElementIcon = true;
    public void Show(Unit dragon, bool enalbedElementIcon = true)
    {
        m_enalbedElementIcon = enalbedElementIcon;

        // The old dragon is unsubscribed before the new one is subscribed. A reused slot therefore
        // stops reacting to a dragon it no longer shows, and re-showing the same dragon leaves a
        // single subscription per event.
        if (m_dragon)
        {
            m_dragon.OnDeath -= onDeath;
            m_dragon.OnEnchant -= onEnchant;
            m_dragon.OnRevival -= onRevival;
        }

        if (dragon)
        {
            dragon.OnDeath += onDeath;
            dragon.OnEnchant += onEnchant;
            dragon.OnRevival += onRevival;
        }

        m_dragon = dragon;

        Refresh();
    }

    /// <summary>
    /// Removing the handlers stops events from the dragon calling into a destroyed cell.
    /// </summary>
    private void OnDestroy()
    {
        if (m_dragon)
        {
            m_dragon.OnDeath -= onDeath;
            m_dragon.OnEnchant -= onEnchant;
            m_dragon.OnRevival -= onRevival;
        }
    }

    public void Refresh()
    {
        // Passing m_dragon as a bool shows the info block only while a dragon is assigned.
        if (m_infoObject)
            m_infoObject.SetActive(m_dragon);

        if (m_colorBgSprite)
        {
            m_colorBgSprite.cachedGameObject.SetActive(m_dragon);

            if (m_dragon)
                m_colorBgSprite.spriteName = string.Format("cha_back_{0}", m_dragon.UnitData.grade.ToString());
        }

        if (m_dragon)
        {
            // The icon is normal when the flag is off, the stage has no element, or the elements
            // match, and the "_gray" variant is used otherwise. For example, a water dragon on a
            // fire stage is gray.
            if (m_elementalSprite)
                m_elementalSprite.spriteName = string.Format
                    (!m_enalbedElementIcon || UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental == Elemental.None ||
                     UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental == m_dragon.UnitData.Elemental
                                ? "attribute_{0}_small" : "attribute_{0}_small_gray", m_dragon.UnitData.Elemental.ToString().ToLower());

            if (m_enchantLabel)
                m_enchantLabel.text = string.Format("+{0}", m_dragon.enchant);

            if (m_dragonIconSprite)
                m_dragonIconSprite.spriteName = m_dragon.IconFileName;

            if (m_deathObject)
                m_deathObject.SetActive(m_dragon.lifeStatus == Unit.LifeStatus.dead);
        }
    }

    public void Hide()
    {
        // Showing null unsubscribes from the previous dragon and hides the info block and
        // background.
        Show(null);
    }

    public void Select()
    {
        if (m_selectObject)
            m_selectObject.SetActive(true);
    }

    public void Unselect()
    {
        if (m_selectObject)
            m_selectObject.SetActive(false);
    }

    private void onDeath()
    {
        Refresh();
    }

    private void onEnchant()
    {
        Refresh();
    }

    private void onRevival()
    {
        Refresh();
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        Debug.Log("DragonDispositionCell onclick");
        // The popup decides what selecting this slot means.
        if (m_popup)
            m_popup.onSelectCell(this);
    }

    public void onClickInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_dragon)
        {
            DragonSimpleInfoPopupData data = new DragonSimpleInfoPopupData(m_dragon);
            PopupUI.ShowPopup(PopupType.DragonSimpleInfoPopup, data);
        }
    }
}
