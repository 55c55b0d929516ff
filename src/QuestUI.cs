/*
 * Fills a fixed set of quest cells from a list by position and staggers the reward effect of each
 * quest that succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Stage quest cards, one QuestCell per quest; a quest reported as done plays its reward effect.
/// </summary>
public class QuestUI : UI_Singleton<QuestUI>
{
    public GameObject m_panel;
    public QuestCell[] m_cells = new QuestCell[0];

    const float EFFECT_INTERVAL = 0.3f;

    public void SetQuest(List<Quest> quests)
    {
        if (m_panel)
        {
            m_panel.SetActive(0 < quests.Count);
        }

        int effectCount = 0;
        for (int i = 0; i < m_cells.Length; ++i)
        {
            QuestCell cell = m_cells[i];
            if (!cell)
            {
                continue;
            }
            // Cells past the end of the list get null, which hides them.
            Quest quest = i < quests.Count ? quests[i] : null;
            cell.cacheGameObject.SetActive(quest);
            cell.index = i;
            cell.Show(quest);
            if (quest && quest.success)
            {
                // effectCount counts only successful quests, so the delays run 0, 0.3, 0.6 no
                // matter which cells hold them.
                cell.ShowEffect(null, EFFECT_INTERVAL * effectCount++);
            }
        }
    }

    public void Hide()
    {
        if (m_panel)
        {
            m_panel.SetActive(false);
        }
    }
}
