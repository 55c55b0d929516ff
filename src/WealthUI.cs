/*
 * Shows the gold and cash amounts and animates each change. A Wealth change event colors the label
 * green for a gain or red for a loss and starts a count. Update then moves the shown number toward
 * the new amount each frame and restores the label at the end. m_preGold and m_preCash hold the
 * amounts each count starts from.
 */
using UnityEngine;

public class WealthUI : UI_Singleton<WealthUI>
{
    public UILabel m_goldValueLabel;
    public UILabel m_cashValueLabel;
    bool isPlayEffectGold = false;
    bool isPlayEffectCash = false;
    float m_incrementGold;
    float m_incrementCash;
    long m_preGold;
    long m_preCash;

    /// <summary>
    /// Takes the current amounts as the baseline before subscribing. A change event whose amount
    /// equals the baseline starts nothing.
    /// </summary>
    void Start()
    {
        m_preGold = Wealth.Instance.Gold;
        m_preCash = Wealth.Instance.Cash;

		UpdateGoldLabel();
		UpdateCashLabel();

        Wealth.Instance.ChangeGold += delegate() {
            if(Wealth.Instance.Gold - m_preGold != 0)
            {
                if(m_goldValueLabel)
                {
                    m_goldValueLabel.color = 0 < Wealth.Instance.Gold - m_preGold ? new Color(0, 1, 0) : new Color(1, 0.36862746f, 0.36862746f);
                }
                
                isPlayEffectGold = true;
                // A change during a running count restarts it from the old baseline toward the new
                // total.
                m_incrementGold = 0;
            }
		};

		Wealth.Instance.ChangeCash += delegate() {
            if(Wealth.Instance.Cash - m_preCash != 0)
            {
                if(m_cashValueLabel)
                {
                    m_cashValueLabel.color = 0 < Wealth.Instance.Cash - m_preCash ? new Color(0, 1, 0) : new Color(1, 0.36862746f, 0.36862746f);
                }
                
                isPlayEffectCash = true;
                m_incrementCash = 0;
            }
		};
	}

    void Update()
    {        
        if (isPlayEffectGold == true)
        {
            float toGold = Wealth.Instance.Gold - m_preGold;
			// Each frame adds 0.75 of the full difference times the frame time, so any count lasts
			// about 1.33 seconds. From 1000 to 1300 at 0.016 s per frame, the step is 3.6 and the
			// label reaches 1300 after about 84 frames.
			m_incrementGold += toGold * 0.75f * RealTime.deltaTime;
			
			// For a gain the count stops once the increment reaches the difference; for a loss,
			// once it falls to it. Then the exact amount is shown, color and scale are reset, and
			// the baseline moves to the new amount.
			if (toGold != 0 && (0 < toGold ? m_incrementGold < toGold : toGold < m_incrementGold))
            {
                if(m_goldValueLabel)
                {
    				m_goldValueLabel.text = string.Format("{0}",
    					Mathf.FloorToInt(m_preGold + m_incrementGold));
                }
			}
			else
			{
				isPlayEffectGold = false;
                m_incrementGold = 0;
                m_preGold = Wealth.Instance.Gold;

                if(m_goldValueLabel)
                {
					m_goldValueLabel.text = string.Format("{0}", Wealth.Instance.Gold);
					m_goldValueLabel.color = Color.white;
					m_goldValueLabel.cachedTransform.localScale = Vector3.one;   
				}
			}			
		}

        if (isPlayEffectCash == true)
        {
            float toCash = Wealth.Instance.Cash - m_preCash;
            // Same count as for gold, applied to cash.
            m_incrementCash += toCash * 0.75f * RealTime.deltaTime;
			
			if (toCash != 0 && (0 < toCash ? m_incrementCash < toCash : toCash < m_incrementCash))
            {
                if(m_cashValueLabel)
                {
    				m_cashValueLabel.text = string.Format("{0}",
    					Mathf.FloorToInt(m_preCash + m_incrementCash));
                }
			}
			else
			{
				isPlayEffectCash = false;
                m_incrementCash = 0;
                m_preCash = Wealth.Instance.Cash;

                if(m_cashValueLabel)
                {
					m_cashValueLabel.text = string.Format("{0}", Wealth.Instance.Cash);
					m_cashValueLabel.color = Color.white;
					m_cashValueLabel.cachedTransform.localScale = Vector3.one;   
				}
			}
		}
    }

    public void UpdateGoldLabel()
    {
        if(m_goldValueLabel)
        {
            m_goldValueLabel.text = string.Format("{0}", Wealth.Instance.Gold);   
        }
    }

    public void UpdateCashLabel()
    {
        if(m_cashValueLabel)
        {
            m_cashValueLabel.text = string.Format("{0}", Wealth.Instance.Cash);   
        }
    }

	/// <summary>
	/// Opens the shop on its gold tab; onClickDia opens the Dia tab.
	/// </summary>
	public void onClickGold()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());

        ShopPopupData data = new ShopPopupData(ShopPopup.ShopTabMenu.Gold);
		DDUser.ShowShopPopup(data);
	}

	public void onClickDia()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		
		ShopPopupData data = new ShopPopupData(ShopPopup.ShopTabMenu.Dia);
		DDUser.ShowShopPopup(data);
	}
}
