/*
 * Lists every ranking reward tier and keeps a countdown to the next ranking reset. Start builds
 * the reward rows once, and FixedUpdate rewrites the time label on every fixed step.
 */
using UnityEngine;

public class RankingRewardPopup : PopupUI
{
    public GameObject m_cellItem;
    public UIGrid m_grid;
    public UILabel m_timeLable;

	// Use this for initialization
	void Start () 
    {
        if(m_cellItem)
        {
            // Adds one row per RankingRewardTable entry, in table order; the grid is repositioned
            // once after all rows are added.
            for(int i = 0; i < RankingRewardTable.Datas.Count; i++)
            {
                GameObject go = (GameObject)GameObject.Instantiate(m_cellItem);
                if(go)
                {
                    go.transform.parent = m_grid.transform;
                    go.transform.localScale = Vector3.one;
                    RankingRewardCell cell = go.GetComponent<RankingRewardCell>();
                    if(cell)
                    {
                        cell.Show(RankingRewardTable.Datas[i]);
                    }
                }
            }

            if(m_grid)
                m_grid.Reposition();
        }
	}

	void FixedUpdate () 
    {
        if(m_timeLable)
        {
            // While rankings are being calculated, the countdown is replaced by a notice.
            // Otherwise the remaining span is split into days, hours, minutes and seconds for the
            // format string.
            if(DDUser.IsCalculatingRanking())
                m_timeLable.text = LangPack.Get("CalculatingPvP");
            else
            {
                System.TimeSpan ts = DDUser.GetRankingResetRemainDateTime();
                m_timeLable.text = string.Format(LangPack.Get("RankingPopupTime"), ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
            }
        }
	}
}
