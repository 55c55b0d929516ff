/*
 * Writes each stat into the label at the same index, showing the LangPack name of its status and
 * its value at the given enchant.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One label per spirit stat: "stat +value" at the given enchant.
/// </summary>
public class SpiritStatUI : MonoBehaviour
{
    public UILabel[] m_labels = new UILabel[0];

    public void Show(List<SpiritStat> stats, int enchant)
    {
        for (int i = 0; i < m_labels.Length; ++i)
        {
            if (!m_labels[i])
            {
                continue;
            }
            // Labels past the stat count, and labels whose stat is null, are hidden.
            bool show = i < stats.Count && stats[i];
            m_labels[i].cachedGameObject.SetActive(show);
            if (show)
            {
                m_labels[i].text = string.Format("{0} +{1}", LangPack.Get(stats[i].status.ToString()), stats[i].Value(enchant));
            }
        }
    }
}
