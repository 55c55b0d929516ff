/*
 * Infinity-tower ranking tab that fetches tower rankings from the server, then shows the base list
 * with rows from RankingInfinityTowers and the player's own tower entry. Refresh redraws both.
 * Each fixed step, a label shows the time left until the ranking reset or a calculating notice.
 * The reward info button opens the reward popup with a click sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingTowerLayer : RankingLayer
{
    public TowerRakingCell m_myRankingCell;

    public UILabel m_timeLabel;

    public override void OnUpdateItem(int index, GameObject go)
    {
        List<Ranking> list = RankingManager.Instance.RankingInfinityTowers;

        if (0 < list.Count)
        {
            TowerRakingCell cell = go.GetComponent<TowerRakingCell>();

            if (cell)
            {
                cell.Show(list[index], index);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return RankingManager.Instance.RankingInfinityTowers.Count;
    }

    public override void Show(int depth)
    {
        // The success flag is not checked, so base.Show and the player's cell run after any reply.
        RankingManager.Instance.GetServerRankingInfinityTower(delegate(bool success)
        {
            base.Show(depth);

            if (m_myRankingCell)
            {
                m_myRankingCell.Show(RankingManager.Instance.MyRankingInfinityTower, 0);
            }
        }
        );
    }

    public override void Refresh()
    {
        base.Refresh();

        if (m_myRankingCell)
        {
            m_myRankingCell.Show(RankingManager.Instance.MyRankingInfinityTower, 0);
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
                // Same layout as the colosseum tab: whole days from TotalDays, followed by the
                // hour, minute and second components.
                m_timeLabel.text = string.Format(LangPack.Get("RankingPopupTime"), (int)timeSpan.TotalDays, (int)timeSpan.Hours, (int)timeSpan.Minutes, (int)timeSpan.Seconds);
            }
        }
    }

    public void onClickRewardInfo()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        PopupUI.ShowPopup(PopupType.RankingRewardPopup);
    }
}
