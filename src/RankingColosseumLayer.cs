/*
 * Colosseum ranking tab whose rows come from RankingManager.RankingColosseums. After the base
 * Show, a separate cell shows the player's own entry at index 0. Each fixed step, a label either
 * counts down to the ranking reset or shows a calculating notice. The buttons play a click sound
 * and open the ranking history popup, the reward popup or the tier info popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingColosseumLayer : RankingLayer
{
    public RankingCell m_myRankingCell;
    public UILabel m_timeLabel;

    public override void OnUpdateItem(int index, GameObject go)
    {
        List<Ranking> list = RankingManager.Instance.RankingColosseums;

        if (0 < list.Count)
        {
            RankingCell cell = go.GetComponent<RankingCell>();

            if (cell)
            {
                cell.Show(list[index], index);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return RankingManager.Instance.RankingColosseums.Count;
    }

    public override void Show(int depth)
    {
        // The base Show activates the tab, wires or resets the list and applies depth before the
        // player's own cell is filled.
        base.Show(depth);

        if (m_myRankingCell)
        {
            m_myRankingCell.Show(RankingManager.Instance.MyRankingColosseum, 0);
        }
    }

    void FixedUpdate()
    {
        if (m_timeLabel)
        {
            if (DDUser.IsCalculatingRanking())
            {
                m_timeLabel.text = LangPack.Get("CalculatingPvP");
            }
            else
            {
                System.TimeSpan timeSpan = DDUser.GetRankingResetRemainDateTime();
                // Example: 2 days 5 h 3 min 9 s left gives TotalDays truncated to 2, then the
                // hour, minute and second components 5, 3 and 9, so the days are not counted again
                // in the hours.
                m_timeLabel.text = string.Format(LangPack.Get("RankingPopupTime"), (int)timeSpan.TotalDays, (int)timeSpan.Hours, (int)timeSpan.Minutes, (int)timeSpan.Seconds);
            }
        }
    }

    public void onClickMyRank()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        DDUser.Instance.ShowRankingHistoryPopup();
    }

    public void onClickRewardInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        PopupUI.ShowPopup(PopupType.RankingRewardPopup);
    }

    public void onClickTierInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        PopupUI.ShowPopup(PopupType.ColosseumTierInfoPopup);
    }
}
