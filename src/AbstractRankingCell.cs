/*
 * Fills one ranking row from plain values. Each sprite or label is optional and is skipped when it
 * is not assigned.
 */
using UnityEngine;

/// <summary>
/// Ranking row: rank, level, name and the mode's value over a striped background.
/// </summary>
public class AbstractRankingCell : RHMonoBehaviour
{
    public UISprite m_bgSprite;
    public UILabel m_rankLabel;
    public UILabel m_levelLabel;
    public UILabel m_nameLabel;
    public UILabel m_valueLabel;

    public void Show(int index, int rank, int level, string name, int value)
    {
        if (m_bgSprite)
        {
            // The frame alternates on the row index: row 0 gets ranking_frame_1 and row 1 gets
            // ranking_frame_2, which gives the striped look.
            m_bgSprite.spriteName = index % 2 == 0 ? "ranking_frame_1" : "ranking_frame_2";
        }
        if (m_rankLabel)
        {
            // A rank of -1 shows "-" instead of a number.
            m_rankLabel.text = rank == -1 ? "-" : rank.ToString();
        }
        if (m_levelLabel)
        {
            m_levelLabel.text = string.Format("[ffa82a]LV.[-]{0}", level);
        }
        if (m_nameLabel)
        {
            m_nameLabel.text = name;
        }
        if (m_valueLabel)
        {
            // {0:#,0} groups thousands, so 1234567 shows as 1,234,567 with the current culture's
            // separator.
            m_valueLabel.text = string.Format("{0:#,0}", value);
        }
    }
}
