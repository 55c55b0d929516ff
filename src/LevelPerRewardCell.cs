/*
 * Shows one level-goal reward of a sub-package and sends the request to buy it when tapped.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelPerRewardCell : RHMonoBehaviour
{
	public enum Status
	{
		Invalid,
		Valid,
		Complete
	}
    public UILabel m_nameLabel;
    public UILabel m_valueLabel;
    public UISprite m_iconSprite;
    public dhUIButton m_rewardButton;
    public GameObject m_completeObject;
	
    private SubPackageData m_data;
    public PopupUI m_popup;
	
    public SubPackageData Data
    {
        get { return m_data; }
		
    }
	
    public void Show(SubPackageData data, PopupUI popup)
    {
        m_data = data;
        m_popup = popup;
        if(m_nameLabel) m_nameLabel.text = string.Format(LangPack.Get("AchieveLevel"), data.Goal);
        // Only the first reward value is shown, so RewardValues must hold at least one entry.
        if(m_valueLabel) m_valueLabel.text = string.Format("{0}", data.RewardValues[0]);
        // Every Show resets the cell to Invalid, so the owner must call SetStatus afterwards to
        // enable or complete the reward.
        SetStatus(Status.Invalid);
    }
	
    public void SetStatus(Status s)
    {
        if(m_rewardButton)
        {
            // Complete hides the button and shows the completed marker. Invalid shows the button
            // disabled, and Valid shows it enabled.
            m_rewardButton.cacheGameObject.SetActive(s != Status.Complete);
            m_rewardButton.Enabled = (s == Status.Valid);
        }
        if(m_completeObject) m_completeObject.SetActive(s == Status.Complete);
    }
	
    public void onClickReward()
    {
        Debug.Log("onClickReward");
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "btn_buy", false);
        SA.Common.Pattern.Singleton<DDWWW>.Instance.Post(
            Config.URL_PRODUCT_BUY_SUBPACKAGE,
            new Dictionary<string, object>
            {
                {"productId", Data.ProductId},
                {"subPackageId", Data.id}
            },
            (httpStatus, data) => {
            // The popup refreshes after any response, without checking the result.
            if(m_popup) m_popup.Refresh();
        }, true);
    }
}
