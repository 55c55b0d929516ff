/*
 * Fills one ranking row and, on click, fetches that player's last PvP log and opens it in a popup.
 * Show alternates the background by index, marks ranks 1 to 3 with a medal and a dark number
 * color, shows the tier icon when TierTable has the tier, and writes level, name, points and win
 * and loss counts. The Ranking is stored for onClickInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingCell : RHMonoBehaviour {

    public UILabel m_numberLabel;
    public UILabel m_levelLabel;
    public UILabel m_nameLevel;
    public UILabel m_scoreLabel;
    public UILabel m_winLabel;
    public UILabel m_loseLabel;
    Ranking m_data;

    public UISprite m_bgSprite;
    public UISprite m_rankIconSprite;
    public UISprite m_tierIconSprite;

    public void Show(Ranking ranking, int index) {
        m_data = ranking;
        cacheGameObject.SetActive(true);
        if(m_bgSprite) {
            // Even indexes use frame 1 and odd indexes use frame 2, which alternates the row
            // backgrounds.
            m_bgSprite.spriteName = index % 2 == 0 ? "ranking_frame_1" : "ranking_frame_2";
        }
        if(ranking)
        {
            if(m_numberLabel) {
                // Ranks 1 to 3 get [000000] color markup and all others get [ffffff]. Rank -1
                // prints "-", and rank 2 becomes "[000000]2[-]".
                m_numberLabel.text = string.Format(ranking.rank > 0 && ranking.rank < 4 ? "[000000]{0}[-]" : "[ffffff]{0}[-]", ranking.rank == -1? "-" : ranking.rank.ToString());
            }
            if(m_rankIconSprite) {
                m_rankIconSprite.cachedGameObject.SetActive(0 < ranking.rank && ranking.rank < 4);
                if (0 < ranking.rank && ranking.rank < 4) {
                    // Ranks 1 to 3 map to indexes 0 to 2 of m_rankIconFileName.
                    m_rankIconSprite.spriteName = m_rankIconFileName[ranking.rank - 1];
                }
            }
            if (m_tierIconSprite) {
                TierData tierData = TierTable.GetData(ranking.tier);
                m_tierIconSprite.cachedGameObject.SetActive(tierData != null);
                if (tierData != null) {
                    m_tierIconSprite.spriteName = tierData.IconFileName;
                    // Resets the size to the atlas sprite's native size so tier icons of different
                    // sizes are not stretched.
                    m_tierIconSprite.width = m_tierIconSprite.GetAtlasSprite().width;
                    m_tierIconSprite.height = m_tierIconSprite.GetAtlasSprite().height;
                }
            }
            if (m_nameLevel)
            {
                m_nameLevel.text = ranking.fullName;
            }
            if (m_levelLabel)
            {
                // Level 12 gives "[ffa82a]LV.[-]12", so only the "LV." prefix is colored.
                m_levelLabel.text = string.Format("{0}{1}{2}", "[ffa82a]", "LV.", "[-]" + ranking.level);
            }
            if (m_scoreLabel)
            {
                m_scoreLabel.text = string.Format("{0}", ranking.pvpPoint);
            }
            if(m_winLabel) {
                m_winLabel.text = string.Format("{0}", ranking.winCount);
            }
            if (m_loseLabel) {
                m_loseLabel.text = string.Format("{0}", ranking.loseCount);
            }
        }
    }

    public void onClickInfo() {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_data) {
            // Posts the stored row's log ID and user ID. The popup opens only when success is 1
            // and result.info exists, and it also receives this row's pvpResult.
            DDWWW.Instance.Post(Config.URL_RANKING_LOG, new Dictionary<string, object> {
            { "pvpLogId", m_data.lastPvpLogId},
            { "userId",  m_data.userId},
            }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data) {
                if (data.GetInt("success") == 1) {
                    JSONObject resultJSON = data.GetJSONObject("result");
                    if (resultJSON != null) {
                        if (resultJSON.Get("info") != null) {
                            RankingLogPopupData popupData = new RankingLogPopupData(resultJSON.GetJSONObject("info"), m_data.pvpResult);
                            PopupUI.ShowPopup(PopupType.RankingLogPopup, popupData, null, null);
                        }
                    }
                }
            }, true);
        }
    }

    string[] m_rankIconFileName = { "medal_gold", "medal_silver", "medal_bronze" };
}
