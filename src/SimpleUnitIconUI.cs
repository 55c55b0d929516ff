/*
 * Draws one dragon icon from its DragonData and the given enchant. The select frame is toggled on
 * its own, through SetVisibleSelect.
 */
using UnityEngine;

/// <summary>
/// Dragon icon with grade background, enchant, a grey look when not owned, and a select frame.
/// </summary>
public class SimpleUnitIconUI : MonoBehaviour
{
    public UISprite m_iconSprite;
    public UISprite m_bgSprite;
    public UILabel m_enchantLabel;
    public GameObject m_selectObject;

    public void Show(DragonData data, bool isGray, int enchant)
    {
        // A null data leaves the previous look unchanged.
        if (!data)
        {
            return;
        }
        if (m_iconSprite)
        {
            m_iconSprite.spriteName = data.GetIconName(enchant);
            // The 0.33 tint multiplies the sprite colour, dimming it to a dark grey.
            m_iconSprite.color = isGray ? new Color(0.33f, 0.33f, 0.33f) : Color.white;
        }
        // The background sprite is named by grade; for example, grade 3 gives "cha_back_3".
        if (m_bgSprite) m_bgSprite.spriteName = string.Format("cha_back_{0}", data.grade);
        if (m_enchantLabel)
        {
            // The label is hidden at enchant 0 but its text is still set, to "+0".
            m_enchantLabel.cachedGameObject.SetActive(0 < enchant);
            m_enchantLabel.text = string.Format("+{0}", enchant);
        }
    }

    public void SetVisibleSelect(bool visible)
    {
        if (m_selectObject) m_selectObject.SetActive(visible);
    }
}
