/*
 * Fills a ranking history popup from the JSON payload in RankingHistoryPopupData: a
 * previous-season summary, a current-season summary and one instantiated row per past record. It
 * then shows the local user's nickname and level. Each JSON section runs only when its label or
 * grid is assigned and its key is present. The base popup setup runs last, after every label is
 * filled.
 */
using System.Collections.Generic;
using UnityEngine;

public class RankingHistoryPopup : PopupUI
{
    public UILabel m_nicknameLabel;
    public UILabel m_levelLabel;
    public UILabel m_previousSeasonLabel;
    public UILabel m_currentSeasonLabel;
    public ScrollViewGrid m_scrollViewGrid;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        // A null or differently typed payload skips every JSON section, but the nickname and level
        // are still filled from the local user.
        RankingHistoryPopupData data = popupData as RankingHistoryPopupData;
        if(data != null && data.json != null)
        {
            // 이전 시즌
            if(m_previousSeasonLabel)
            {
                // Without prevPvpInfo the label still gets the localized format, filled with
                // dashes, so the line is written even for a user with no previous season.
                if(data.json.Get("prevPvpInfo") != null)
                {
                    JSONObject json = data.json.GetJSONObject("prevPvpInfo");
                    m_previousSeasonLabel.text = string.Format(LangPack.Get("PreviousSeasonDesc"),
                                                               json.GetInt("playCount"),
                                                               json.GetInt("winCount"),
                                                               json.GetInt("loseCount"),
                                                               json.GetFloat("winningRate"),
                                                               json.GetInt("bestRank"));
                }
                else
                {
                    m_previousSeasonLabel.text = string.Format(LangPack.Get("PreviousSeasonDesc"), "-", "-", "-", "-", "-", "-");
                }
            }

            // 이번 시즌
            if(m_currentSeasonLabel && data.json.Get("nowPvpInfo") != null)
            {
                JSONObject json = data.json.GetJSONObject("nowPvpInfo");
                // A rank of -1 is shown as a dash and any other rank prints as its number, e.g. 12
                // becomes "12"; every value is converted to a string before formatting.
                m_currentSeasonLabel.text = string.Format(LangPack.Get("CurrentSeasonDesc"),
                                                          json.GetInt("playCount").ToString(),
                                                          json.GetInt("winCount").ToString(),
                                                          json.GetInt("loseCount").ToString(),
                                                          json.GetFloat("winningRate").ToString(),
                                                          (json.GetInt("rank") == -1 ? "-" : json.GetInt("rank").ToString()),
                                                          json.GetInt("pvpPoint").ToString());

            }

            // 기록
            if(m_scrollViewGrid && data.json.Get("historys") != null)
            {
                List<JSONObject> list = data.json.GetJSONList("historys");
                // Each entry of historys becomes a fresh copy of the grid's item template,
                // parented under the grid transform. The scale is then reset to one because
                // setting transform.parent keeps the world scale.
                for(int i = 0; i < list.Count; i++)
                {
                    GameObject scrollview = GameObject.Instantiate(m_scrollViewGrid.scrollViewItem) as GameObject;
                    if(scrollview)
                    {
                        scrollview.transform.parent = m_scrollViewGrid.cacheTransform;
                        scrollview.transform.localScale = Vector3.one;
                        // Rows without a RankingHistoryCell component stay in the grid but are
                        // left unfilled.
                        RankingHistoryCell uisv = scrollview.GetComponent<RankingHistoryCell>();
                        if(uisv)
                            uisv.Show(new Ranking(list[i]));
                    }
                }
            }
        }

        if(m_nicknameLabel)
        {
            string nickname = DDUser.Instance.NickName;
            // Names with no Hangul characters switch to the language pack's ENG font; names with
            // Hangul keep the label's current font.
            if(!Util.isContainHangul(nickname))
                m_nicknameLabel.trueTypeFont = LangPack.fonts["ENG"];
            m_nicknameLabel.text = nickname;
        }
        
        // The color markup wraps only the LV. prefix, so level 35 renders as LV.35 with only the
        // prefix tinted.
        if(m_levelLabel)
            m_levelLabel.text = string.Format("[ffa82a]LV.[-]{0}", DDUser.Instance.Level);


        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
