/*
 * Power ranking tab that fetches rankings from the server before showing, then fills rows from
 * RankingManager.RankingPowers and the player's own cell. The update button is enabled only after
 * UPDATE_INTERVAL_MIN minutes have passed since UpdateRankingPowerTime. While it is locked, a
 * timer counts down to that moment and rechecks the button when it ends. Clicking update asks
 * RankingManager to update the player's power, then refreshes the tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingPowerLayer : RankingLayer
{
    public PowerRakingCell m_myRankingCell;

    public TimerUI m_timerUI;
    public dhUIButton m_updateButton;
    

    public override void OnUpdateItem(int index, GameObject go)
    {
        List<Ranking> list = RankingManager.Instance.RankingPowers;

        if (0 < list.Count)
        {
            PowerRakingCell cell = go.GetComponent<PowerRakingCell>();

            if (cell)
            {
                cell.Show(list[index], index);
            }
        }
    }

    public override int OnGetItemCount()
    {
        return RankingManager.Instance.RankingPowers.Count;
    }

    public override void Show(int depth)
    {
        // base.Show runs only inside the fetch callback, so the tab stays inactive until that
        // callback is invoked.
        RankingManager.Instance.GetServerRankingPower(delegate()
        {
            base.Show(depth);

            if (m_myRankingCell)
            {
                m_myRankingCell.Show(RankingManager.Instance.MyRankingPower, 0);
            }

            refreshUpdateButton();
        }
        );
    }

    public override void Refresh()
    {
        base.Refresh();

        if (m_myRankingCell)
        {
            m_myRankingCell.Show(RankingManager.Instance.MyRankingPower, 0);
        }

        refreshUpdateButton();
    }

    private void Start()
    {
        if(m_timerUI)
        {
            m_timerUI.setTextType(TimerUI.TextType.HHMMSS);
            // When the countdown ends, the button is re-evaluated, which enables it and hides the
            // timer once the interval has passed.
            m_timerUI.setFinishedCallback(delegate()
            {
                refreshUpdateButton();
            }
            );
        }
    }

    private void refreshUpdateButton()
    {
        bool updatable = true;
        
        // MinValue marks that no update time is recorded, and then the button stays enabled.
        if(System.DateTime.MinValue != RankingManager.Instance.UpdateRankingPowerTime)
        {
            // Example: with a 10-minute interval and the last update 4 minutes ago, 4 < 10 locks
            // the button, and the timer runs to the last update plus 10 minutes, 6 minutes away.
            if(RankingManager.UPDATE_INTERVAL_MIN > (Timef.time - RankingManager.Instance.UpdateRankingPowerTime).TotalMinutes)
            {
                updatable = false;
            }
        }

        if(m_updateButton)
        {
            m_updateButton.Enabled = updatable;
        }

        if (m_timerUI)
        {
            if (updatable)
            {
                m_timerUI.cacheGameObject.SetActive(false);
                m_timerUI.stopTimer();
            }
            else
            {
                // The timer is reset and restarted with a one-second step on every locked refresh.
                m_timerUI.Reset();
                m_timerUI.cacheGameObject.SetActive(true);
                m_timerUI.startTimer(RankingManager.Instance.UpdateRankingPowerTime.AddMinutes(RankingManager.UPDATE_INTERVAL_MIN), 1f);
            }
        }
    }

    public void onClickUpdate()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "egg_touch");

        RankingManager.Instance.UpdateMyRankingPower(delegate(bool success)
        {
            // Refresh runs whether the update succeeded or not.
            Refresh();
        }
        );
    }
}
