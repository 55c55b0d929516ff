/*
 * Fills a dragon panel from a Unit and keeps the unit and spine depth, so Refresh can redraw it.
 * Stats are cast to int and shown with thousands grouped. The spine is rebuilt from the unit's
 * front data for its enchant level. For Jimon units, each stat cell calls Refresh after an
 * upgrade, so the panel redraws with the new stats. The colour and awaken methods change what has
 * already been drawn.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

/// <summary>
/// Dragon panel: name, grade, enchant, element, main stats and power, with the dragon's front spine.
/// </summary>
public class DragonInfoUI : RHMonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_enchantLabel;
    public UILabel m_powerLabel;
    public UILabel m_hpLabel;
    public UILabel m_attackLabel;
    public UILabel m_defenceLabel;
    public UISprite m_elementalSprite;
    public UISprite m_gradeSprite;
    public SkeletonAnimation m_spine;
    public GameObject m_awakenObject;
    public ZimonStatCell[] m_zimonStatCells;

    Unit m_unit;
    int m_depth;

    public void Show(Unit unit, int depth)
    {
        // The unit and depth are stored before the null check, so a Refresh after a null Show also
        // returns early.
        m_unit = unit;
        m_depth = depth;
        if (!unit)
        {
            return;
        }
        if (m_nameLabel) m_nameLabel.text = unit.UnitData.name;
        if (m_enchantLabel) m_enchantLabel.text = string.Format("+{0}", unit.enchant);
        // The cast cuts off the fraction, so a power of 1234.9 shows as 1,234.
        if (m_powerLabel) m_powerLabel.text = string.Format("{0:#,0}", (int)unit.Power);
        if (m_hpLabel) m_hpLabel.text = string.Format("{0:#,0}", (int)unit.HP);
        if (m_attackLabel) m_attackLabel.text = string.Format("{0:#,0}", (int)unit.Attack);
        if (m_defenceLabel) m_defenceLabel.text = string.Format("{0:#,0}", (int)unit.Defence);
        // The sprite name uses the lower-cased element, so Fire gives attribute_fire.
        if (m_elementalSprite) m_elementalSprite.spriteName = string.Format("attribute_{0}", unit.Elemental.ToString().ToLower());
        if (m_gradeSprite) m_gradeSprite.spriteName = string.Format("grade_{0}", unit.UnitData.grade);
        // The awaken overlay is turned off on every Show; only ThumbnailAwaken turns it on.
        if (m_awakenObject) m_awakenObject.SetActive(false);
        if (m_spine)
        {
            m_spine.skeletonDataAsset = unit.UnitData.GetSpineData_Front(unit.enchant);
            m_spine.initialSkinName = unit.UnitData.GetSkinName_Front(unit.enchant);
            // Initialize(true) rebuilds the skeleton, which is needed so the swapped data asset
            // and skin take effect.
            m_spine.Initialize(true);
            Util.SetSpineDepth(m_spine, depth);
        }
        // Zimon dragons raise their stats with crystals, one cell per stat.
        foreach (ZimonStatCell cell in m_zimonStatCells)
        {
            // Cells show only for Jimon units; all other units have every cell hidden.
            cell.gameObject.SetActive(unit.UnitData.enchantType == EnchantType.Jimon);
            if (cell.gameObject.activeSelf)
            {
                // The callback is assigned with = rather than added, so repeated Show calls
                // through Refresh do not stack handlers.
                cell.OnUpgrade = Refresh;
                cell.Show(unit);
            }
        }
    }

    public void Refresh()
    {
        Show(m_unit, m_depth);
    }

    public void SetSpineColor(Color color)
    {
        // Nothing happens while the spine has no skeleton, for example before it is first
        // initialised.
        if (m_spine && m_spine.skeleton != null)
        {
            m_spine.skeleton.SetColor(color);
        }
    }

    /// <summary>
    /// Colours the labels of the listed stats, e.g. the ones an enchant just changed.
    /// </summary>
    public void SetStatColor(List<DragonStatus> statusList, Color color)
    {
        foreach (DragonStatus status in statusList)
        {
            UILabel label = null;
            // Only HP, Attack and Defence have labels; any other status in the list is ignored.
            if (status == DragonStatus.HP) label = m_hpLabel;
            else if (status == DragonStatus.Attack) label = m_attackLabel;
            else if (status == DragonStatus.Defence) label = m_defenceLabel;
            if (label)
            {
                label.color = color;
            }
        }
    }

    /// <summary>
    /// Preview of the awakened look (enchant 10).
    /// </summary>
    public void ThumbnailAwaken()
    {
        if (m_awakenObject) m_awakenObject.SetActive(true);
        if (m_spine && m_unit)
        {
            // The spine for enchant 10 is loaded in place of the unit's own enchant. The next Show
            // or Refresh restores the unit's own look and hides the overlay.
            m_spine.skeletonDataAsset = m_unit.UnitData.GetSpineData_Front(10);
            m_spine.initialSkinName = m_unit.UnitData.GetSkinName_Front(10);
            m_spine.Initialize(true);
        }
    }
}
