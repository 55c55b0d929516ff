/*
 * Popup data and popup for choosing how to recruit: the normal way or by watching an ad. The popup
 * sets both buttons from the Hire and the ad view limits. Each click runs the matching callback
 * from the data and then closes.
 */
using System;

public class HireAdPopupData : PopupData
{
		public Hire hire;
		public Action onNormal;
		public Action onAd;

		public HireAdPopupData (Hire hire, Action onNormal, Action onAd)
		{
				this.hire = hire;
				this.onNormal = onNormal;
				this.onAd = onAd;
		}
}

public class HireAdPopup : PopupUI
{
		public dhUIButton m_normalButton;
		public dhUIButton m_adButton;

		private HireAdPopupData m_popupData;

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				m_popupData = popupData as HireAdPopupData;
				if (m_popupData) {
						var hire = m_popupData.hire;
						if (m_normalButton) {
								m_normalButton.EnabledColor = false;
								// Shows the remaining persuade count with
								// HireCell.DEFAULT_PERSUADE_CHANCE. The button is enabled only
								// while at least one persuade is left.
								m_normalButton.SetValue (string.Format (LangPack.Get ("RecruitNormalButtonValue"), hire.remainPersuadeCount, HireCell.DEFAULT_PERSUADE_CHANCE));
								m_normalButton.Enabled = 0 < hire.remainPersuadeCount;
						}
						var adData = AdvertisementTable.GetData (Config.ADVERTISEMENT_HIRE_ID);
						var ad = DDUser.Instance.GetAdvertisement (Config.ADVERTISEMENT_HIRE_ID);
						// The ad button is set up only when both the table entry and the user's
						// record exist for the hire ad ID.
						if (m_adButton && adData && ad) {
								// Enabled while viewCount is below limitCount, with a label such
								// as "(2/5)".
								m_adButton.Enabled = adData.limitCount > ad.viewCount;
								m_adButton.SetValue (string.Format ("({0}/{1})", ad.viewCount, adData.limitCount));
						}
				}

				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		#region button event
		public void onClickNormal ()
		{
				if (m_popupData && m_popupData.onNormal != null) {
						// The popup closes after the click whether or not a callback was supplied.
						m_popupData.onNormal ();
				}
				HideUI ();
		}

		public void onClickAd ()
		{
				if (m_popupData && m_popupData.onAd != null) {
						m_popupData.onAd ();
				}
				HideUI ();
		}
		#endregion
}
