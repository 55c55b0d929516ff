/*
 * Shows a ranking reward row with the data's name as the rank text and its diamond amount without
 * digit grouping.
 */
using UnityEngine;

public class RankingRewardCell : MonoBehaviour {

    public UILabel m_rankLabel;
    public UILabel m_rewardLabel;

    public void Show(RankingRewardData data)
    {
        if (m_rankLabel)
        {
            m_rankLabel.text = data.name;
        }
        if (m_rewardLabel)
        {
            m_rewardLabel.text = string.Format("{0}", data.diamond);
        }
    }

}
