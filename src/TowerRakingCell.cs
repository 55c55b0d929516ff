/*
 * Fills an inherited ranking row from a Ranking. The info button posts that ranking's last PvP log
 * id and user id to the ranking log URL and opens the tower log popup with the reply's info.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Infinity tower ranking row; its info button opens the player's tower log.
/// </summary>
public class TowerRakingCell : AbstractRankingCell
{
    Ranking m_data;

    public void Show(Ranking ranking, int index)
    {
        m_data = ranking;
        // A ranking that tests false hides the row and is still stored, so a later info click
        // posts nothing.
        cacheGameObject.SetActive(ranking);
        if (ranking)
        {
            // The score is cast to int, which drops any fractional part.
            Show(index, ranking.rank, ranking.level, ranking.fullName, (int)ranking.score);
        }
    }

    public void onClickInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_data)
        {
            DDWWW.Instance.Post(Config.URL_RANKING_LOG, new Dictionary<string, object> {
                { "pvpLogId", m_data.lastPvpLogId },
                { "userId", m_data.userId },
            }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data) {
                // Only a reply with success 1 and an info entry opens the popup; any other reply
                // does nothing.
                JSONObject result = data.GetInt("success") == 1 ? data.GetJSONObject("result") : null;
                if (result != null && result.Get("info") != null)
                {
                    PopupUI.ShowPopup(PopupType.RankingTowerLogPopup, new RankingTowerLogPopupData(result.GetJSONObject("info")));
                }
            }, true);
        }
    }
}
