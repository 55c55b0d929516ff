/*
 * Shows a spirit's level and fills its experience bar against the exp that the level-up table asks
 * for at that level and grade.
 */
using UnityEngine;

/// <summary>
/// Spirit level with its experience bar.
/// </summary>
public class LevelUI : MonoBehaviour
{
    public UILabel m_levelLabel;
    public UIProgressBar m_expBar;

    public void Show(Spirit spirit)
    {
        if (!spirit)
        {
            return;
        }
        if (m_levelLabel) m_levelLabel.text = string.Format("LV.{0}", spirit.Level);
        if (m_expBar)
        {
            SpiritLevelUpData data = SpiritLevelUpTable.GetData(spirit.Level, spirit.SpiritData.grade);
            // The bar is full at max level, or when the row is missing or needs no exp; otherwise
            // 30 of 120 exp gives 0.25.
            m_expBar.Set(spirit.isMaxLevel || !data || data.exp <= 0 ? 1f : Mathf.Clamp01((float)spirit.Exp / data.exp));
        }
    }
}
