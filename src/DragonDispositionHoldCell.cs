/*
 * Shows one owned dragon in the disposition popup's holding list. It draws the background,
 * portrait and enchant, and marks dragons that are already placed. Selection state comes from the
 * popup's currently selected hold entry, and a click reports the cell to the popup.
 */
using UnityEngine;

public class DragonDispositionHoldCell : MonoBehaviour
{
    public UISprite m_bgSprite;
    public UISprite m_dragonSprite;
    public UILabel m_enchantLabel;
    public GameObject m_equipObject;
    public GameObject m_selectObject;

    public InventoryData Data;

    private DragonDispositionPopup m_popup = null;

    public void Show(InventoryData data, DragonDispositionPopup popup)
    {
        m_popup = popup;
        Data = data;

        // Null data, or data without a unit, renders an empty slot with the sprites and enchant
        // label hidden.
        Unit unit = null;

        if (data)
            unit = data.Unit;

        if (m_dragonSprite)
        {
            m_dragonSprite.cachedGameObject.SetActive(unit);

            if (unit)
                m_dragonSprite.spriteName = unit.IconFileName;
        }

        if (m_bgSprite)
        {
            m_bgSprite.cachedGameObject.SetActive(unit);
            if (unit)
                m_bgSprite.spriteName = string.Format("cha_back_{0}", unit.UnitData.grade.ToString());
        }

        if (m_enchantLabel)
        {
            m_enchantLabel.cachedGameObject.SetActive(unit);
            if (unit)
                m_enchantLabel.text = string.Format("+{0}", unit.enchant);
        }

        if(m_equipObject)
            m_equipObject.SetActive(unit && DDUser.Instance.isDispositionDragon(unit));

        if (m_selectObject)
            m_selectObject.SetActive(m_popup && m_popup.SelectHoldDragonData != null
                && data == m_popup.SelectHoldDragonData);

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

    public void onClick()
    {
        if (m_popup)
            m_popup.onSelectHoldDragon(this);
    }
}
