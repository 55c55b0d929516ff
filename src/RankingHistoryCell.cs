/*
 * Fills one ranking-history row with the name, colored level, rank, points, winning rate, a
 * localized result and a tier icon. It keeps the Ranking so onClickInfo can post that row's last
 * PvP log ID and user ID and open the returned info in a RankingLogPopup. The click flow is the
 * same as RankingCell.onClickInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingHistoryCell : MonoBehaviour {

    public UILabel m_nicknameLabel;
    public UILabel m_levelLabel;
    public UILabel m_rankLabel;
    public UILabel m_scoreLabel;
    public UILabel m_WinningRateLabel;
    public UILabel m_resultLabel;
    public UISprite m_tierIconSprite;

    Ranking m_ranking;

    public void Show(Ranking ranking)
    {
        m_ranking = ranking;
        if (ranking)
        {
            if (m_nicknameLabel)
            {
                m_nicknameLabel.text = ranking.fullName;
            }
            if (m_levelLabel)
            {
                m_levelLabel.text = string.Format("{0}{1}{2}", "[ffa82a]", "LV.", "[-]" + ranking.level);
            }
            if (m_rankLabel)
            {
                // The rank is printed as it is, so -1 shows as "-1" here, unlike RankingCell.
                m_rankLabel.text = string.Format("{0}", ranking.rank);
            }
            if (m_scoreLabel)
            {
                m_scoreLabel.text = string.Format("{0}", ranking.pvpPoint);
            }
            if (m_WinningRateLabel)
            {
                // Appends a percent sign to the stored winningRate, so 57 shows as "57%".
                m_WinningRateLabel.text = string.Format("{0}%", ranking.winningRate);
            }
            if (m_resultLabel)
            {
                // Builds the LangPack key from pvpResult; for example, pvpResult 1 looks up
                // "RankingMyResult1".
                m_resultLabel.text = LangPack.Get(string.Format("RankingMyResult{0}", ranking.pvpResult));
            }
            if (m_tierIconSprite) {
                TierData tierData = TierTable.GetData(ranking.tier);
                m_tierIconSprite.cachedGameObject.SetActive(tierData != null);
                if (tierData != null) {
                    m_tierIconSprite.spriteName = tierData.IconFileName;
                    // Resized to the atlas sprite's native size after the sprite name is set.
                    m_tierIconSprite.width = m_tierIconSprite.GetAtlasSprite().width;
                    m_tierIconSprite.height = m_tierIconSprite.GetAtlasSprite().height;
                }
            }
        }
    }


    public void onClickInfo() {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_ranking) {
            DDWWW.Instance.Post(Config.URL_RANKING_LOG, new Dictionary<string, object> {
            { "pvpLogId", m_ranking.lastPvpLogId},
            { "userId",  m_ranking.userId},
            }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data) {
                // The popup opens only when success is 1 and result.info is present. Other replies
                // cause no change.
                if (data.GetInt("success") == 1) {
                    JSONObject resultJSON = data.GetJSONObject("result");
                    if (resultJSON != null) {
                        if (resultJSON.Get("info") != null) {
                            RankingLogPopupData popupData = new RankingLogPopupData(resultJSON.GetJSONObject("info"), m_ranking.pvpResult);
                            PopupUI.ShowPopup(PopupType.RankingLogPopup, popupData, null, null);
                        }
                    }
                }
            }, true);
        }
    }
}
