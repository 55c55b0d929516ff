/*
 * One spirit slot, used both as an equip slot and as a list entry. Show draws the spirit or, for
 * null, the empty look, and records whether it is equipped. Owners set Data, Index and OnClick.
 * onClick plays the button sound, then passes the cell back to the owner.
 */
using UnityEngine;
using System;

/// <summary>
/// Spirit slot: icon on its grade background, level, equipped mark; an empty slot shows its empty look.
/// </summary>
public class SpiritCell : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UISprite m_bgSprite;
    public UILabel m_levelLabel;
    public GameObject m_equipObject;
    public GameObject m_selectObject;
    public GameObject m_emptyObject;

    /// <summary>
    /// Set by owners for their own lookups; the cell itself never reads it.
    /// </summary>
    public InventoryData Data { get; set; }
    /// <summary>
    /// The slot order number in SpiritDispositionPopup, or the position within a row in
    /// SpiritRowCell.
    /// </summary>
    public int Index { get; set; }
    public bool isEquip { get; protected set; }

    public Action<SpiritCell> OnClick;

    public void Show(Spirit spirit)
    {
        // A null spirit always counts as not equipped.
        isEquip = spirit && DDUser.Instance.IsEquipSpirit(spirit);
        if (m_emptyObject) m_emptyObject.SetActive(!spirit);
        if (m_equipObject) m_equipObject.SetActive(isEquip);
        if (m_iconSprite)
        {
            m_iconSprite.cachedGameObject.SetActive(spirit);
            if (spirit) m_iconSprite.spriteName = spirit.SpiritData.IconFileName;
        }
        // An empty slot keeps its old background, while the icon is hidden instead.
        if (m_bgSprite && spirit) m_bgSprite.spriteName = string.Format("cha_back_{0}", spirit.SpiritData.BgGrade);
        // For example, level 5 gives "LV.5"; an empty slot shows no text.
        if (m_levelLabel) m_levelLabel.text = spirit ? string.Format("LV.{0}", spirit.Level) : string.Empty;
    }

    public void SetSelect(bool select)
    {
        if (m_selectObject) m_selectObject.SetActive(select);
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (OnClick != null)
        {
            OnClick(this);
        }
    }
}
