/*
 * Offers three ways to revive a dead dragon: cash, gold or a resurrection scroll. SetPopupInfo
 * stores the payload and the button prices, then Refresh restarts the revive countdown and enables
 * each button according to what the player holds. Each click calls the unit's onRevival. Its
 * callback refreshes the dragon detail popup and plays that popup's revival effect if the unit is
 * now alive.
 */
using UnityEngine;

/// <summary>
/// Carries the unit to revive and the detail popup that is refreshed afterwards; the detail popup
/// may be absent.
/// </summary>
public class RevivalPopupData : PopupData
{
	public Unit unit;
    public DragonDetailInfoPopup dragonDetailPopup;

	public RevivalPopupData(Unit unit, DragonDetailInfoPopup popup)
	{
		this.unit = unit;
        this.dragonDetailPopup = popup;
	}
}

public class RevivalPopup : PopupUI
{
	/// <summary>
	/// Shared prices, shown on the buttons and compared against the player's cash and gold.
	/// </summary>
	public static int REVIVAL_CASH = 10;
	public static int REVIVAL_GOLD = 1000;
	public TimerUI m_timerUI;
	public dhUIButton m_cashButton;
	public dhUIButton m_goldButton;
	public dhUIButton m_scrollButton;

	private RevivalPopupData m_popupData;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
        RevivalPopupData data = (popupData as RevivalPopupData) != null ? (popupData as RevivalPopupData) : null;
        m_popupData = data;

		if(m_cashButton)
			m_cashButton.SetValue(REVIVAL_CASH.ToString());
		if(m_goldButton)
			m_goldButton.SetValue(REVIVAL_GOLD.ToString());

		Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh()
	{
		base.Refresh();

		if(m_popupData)
		{
			if(m_timerUI)
			{
				// The timer is stopped and reset before it is started again, so each refresh
				// restarts the countdown from the unit's ReviveTime.
				m_timerUI.stopTimer();
				m_timerUI.Reset();
				m_timerUI.startTimer(m_popupData.unit.ReviveTime, 1f);
			}
            
			if(m_cashButton)
				m_cashButton.Enabled = REVIVAL_CASH <= Wealth.Instance.Cash;

			if(m_goldButton)
			{
                m_goldButton.EnabledColor = (REVIVAL_GOLD > Wealth.Instance.Gold);
                // Gold revival is allowed only while the unit's goldReviveCount is zero or less
                // and gold covers the price. For example, 1000 gold with no earlier gold revival
                // enables it, while 999 gold does not.
                m_goldButton.Enabled = m_popupData.unit.goldReviveCount <= 0 && REVIVAL_GOLD <= Wealth.Instance.Gold;
			}
		}

		if(m_scrollButton)
		{
			// The scroll button depends only on owning at least one resurrection scroll, with or
			// without a payload.
			m_scrollButton.Enabled = 0 < DDUser.Instance.GetInventoryItemCount(ItemType.ResurrectionScroll);
		}
	}

	public void onClickCash()
	{
		if(m_popupData && m_popupData.unit)
		{
            m_popupData.unit.onRevival(ReviveType.diamond, (success) =>
            {
                // Cash and scroll revivals close this popup in the callback, whatever the success
                // value.
                HideUI();
                if(m_popupData.dragonDetailPopup)
                {
                    m_popupData.dragonDetailPopup.Refresh();
                    if(m_popupData.unit.lifeStatus == Unit.LifeStatus.alive)
                        m_popupData.dragonDetailPopup.ShowRevivalEffect();
                }
            });
		}
	}

	public void onClickScroll()
	{
        if (m_popupData && m_popupData.unit)
        {
            m_popupData.unit.onRevival(ReviveType.scroll, (success) =>
            {
                HideUI();
                if (m_popupData.dragonDetailPopup)
                {
                    m_popupData.dragonDetailPopup.Refresh();
                    if(m_popupData.unit.lifeStatus == Unit.LifeStatus.alive)
                        m_popupData.dragonDetailPopup.ShowRevivalEffect();
                }
            });
        }
	}

	public void onClickGold()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get", false);
        if (m_popupData && m_popupData.unit)
        {
            m_popupData.unit.onRevival(ReviveType.gold, (success) =>
            {
                // Gold revival refreshes instead of closing, so the popup stays open and its
                // buttons are re-checked against the new gold total.
                Refresh();
                if (m_popupData.dragonDetailPopup)
                {
                    m_popupData.dragonDetailPopup.Refresh();
                    if (m_popupData.unit.lifeStatus == Unit.LifeStatus.alive)
                        m_popupData.dragonDetailPopup.ShowRevivalEffect();
                }
            });
        }
	}
}
