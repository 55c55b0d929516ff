/*
 * Countdown popup: ColosseumTimerPopupData carries an end time, and SetPopupInfo starts m_timerUI
 * counting toward it before the base setup runs.
 */
using System;
using UnityEngine;

public class ColosseumTimerPopupData : PopupData
{
    /// <summary>
    /// The MinValue default is always replaced, since the only constructor assigns the end time.
    /// </summary>
    public DateTime endTime = DateTime.MinValue;

    public ColosseumTimerPopupData( DateTime endTime )
	{
		this.endTime = endTime;
	}
}

public class ColosseumTimerPopup : PopupUI
{
	public TimerUI m_timerUI;

	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		ColosseumTimerPopupData timepopupData = popupData as ColosseumTimerPopupData;

		if (timepopupData && m_timerUI)
        {
			m_timerUI.startTimer(timepopupData.endTime);
		}

		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}
}
