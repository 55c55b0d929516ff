/*
 * Recruit screen. It lists the current hires, tracks the interview tickets and their recharge
 * timer, and handles paid and ticket refreshes of the hire list. Refresh redraws the cells, the
 * help icon, the ticket count and the timer. It runs on open, when the recharge timer finishes and
 * after a successful server refresh. A refresh request sets Enabled to false, which locks the
 * cells. When the response comes back, Enabled is set to true again whatever the result.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Lorneren;
using Spine;
using Spine.Unity;

public class HirePopup : PopupUI
{
		/// <summary>
		/// Diamonds charged for a refresh when no interview ticket is left. The same value is shown
		/// in the dialog and checked against Cash.
		/// </summary>
		public static int DEFAULT_REFRESH_DIAMOND = 100;

		public HireCell[] m_cells;
		[Header ("Ticket")]
		public UILabel m_ticketLabel;
		public TimerUI m_timerUI;
		[Header ("Description")]
		public GameObject m_descObject1;
		public GameObject m_descObject2;
		public UISprite m_helpIconSprite;
		[Header ("Effect")]
		public SkeletonAnimation m_legendaryEffectSpine;


		private bool m_enabled = true;

		/// <summary>
		/// Setting this passes the same value to SetLock on every cell. onClickRefresh ignores taps
		/// while it is false.
		/// </summary>
		[HideInInspector]
		public bool Enabled {
				get {
						return m_enabled;
				}
				set {
						m_enabled = value;
						for (int i = 0; i < m_cells.Length; i++) {
								m_cells [i].SetLock (value);
						}
				}
		}

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				if (m_timerUI) {
						m_timerUI.setTextType (TimerUI.TextType.HHMMSS);
						// When a recharge countdown ends, Refresh reloads the ticket count and
						// starts the next countdown if needed.
						m_timerUI.setFinishedCallback (delegate() {
								Refresh ();
						});
				}
				for (int i = 0; i < m_cells.Length; i++) {
						m_cells [i].SetDepth (LowDepth);
				}

				if (m_legendaryEffectSpine) {
						Util.SetSpineDepth (m_legendaryEffectSpine, LowDepth + 6);
				}

				Refresh ();

				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		public override void Refresh ()
		{
				base.Refresh ();
				// Looks up Hires[0] through Hires[Count - 1] and writes them to the cell at the
				// same index. m_cells must therefore hold at least Hires.Count cells.
				for (int i = 0; i < DDUser.Instance.Hires.Count; i++) {
						m_cells [i].Set (DDUser.Instance.Hires [i]);
				}
				if (m_helpIconSprite) {
						// Shows the locked icon up to and including level 50, and the unlocked one
						// from level 51.
						m_helpIconSprite.spriteName = 50 >= DDUser.Instance.Level ? "recruit_icon_blackdragon_lock" : "recruit_icon_blackdragon";
				}
				updateTicket ();
				updateTicketTimer ();
		}

		public void updateTicket ()
		{
				if (m_ticketLabel) {
						m_ticketLabel.text = string.Format ("{0}/{1}", Wealth.Instance.InterviewTicket, Wealth.DEFAULT_TICKET);
				}
		}

		public void updateTicketTimer ()
		{
				if (m_timerUI) {
						if (Wealth.DEFAULT_TICKET > Wealth.Instance.InterviewTicket) {
								// The timer counts down to the next recharge only while the time
								// since the last charge is under this count times the charge
								// interval.
								var localElapsedTicketCount = Wealth.DEFAULT_TICKET - Wealth.Instance.InterviewTicket + Wealth.Instance.LocalElapsedTimeTicket;
								var diff = Timef.time - Wealth.Instance.InterviewTicketLastTime;
								if ((localElapsedTicketCount * Wealth.DEFAULT_CHARGE_TICKET_MINUTE) > diff.TotalMinutes) {
										m_timerUI.cacheGameObject.SetActive (true);
										m_timerUI.Reset ();
										// Aims at the next whole charge interval after the last
										// charge time. With a 30 minute interval and 75 minutes
										// passed, floor(75 / 30) + 1 = 3, so the target is last
										// time plus 90 minutes, 15 minutes away.
										m_timerUI.startTimer (Wealth.Instance.InterviewTicketLastTime.AddMinutes (Wealth.DEFAULT_CHARGE_TICKET_MINUTE * (Mathf.FloorToInt ((float)diff.TotalMinutes / Wealth.DEFAULT_CHARGE_TICKET_MINUTE) + 1)), 1.0f);
								}
						} else {
								// With tickets full, there is nothing to count down, so the timer
								// stops and is hidden.
								m_timerUI.stopTimer ();
								m_timerUI.cacheGameObject.SetActive (false);
						}
				}
		}

		public void PlayLegendaryEffect ()
		{
				SoundManager.instance.PlaySound (SoundManager.SoundType.effect, "legendary_get", false);
				if (m_legendaryEffectSpine) {
						m_legendaryEffectSpine.gameObject.SetActive (true);
						m_legendaryEffectSpine.Initialize (true);
						m_legendaryEffectSpine.state.SetAnimation (0, "animation", false);
				}
		}

		#region button
		public void onClickHelp1 ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);

				// Hides the other description first, so at most one of the two is visible at a
				// time.
				if (m_descObject2) {
						m_descObject2.SetActive (false);
				}
				if (m_descObject1) {
						m_descObject1.SetActive (!m_descObject1.activeSelf);
				}
		}

		public void onClickHelp2 ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);

				if (m_descObject1) {
						m_descObject1.SetActive (false);
				}
				if (m_descObject2) {
						m_descObject2.SetActive (!m_descObject2.activeSelf);
				}
		}

		public void onClickRefresh ()
		{
				SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);

				// Refreshes only when Config.isServer is set and no request is in flight. A ticket
				// refresh posts priceType 0; without a ticket, the diamond dialog is shown.
				if (Config.isServer && Enabled) {
						if (0 < Wealth.Instance.InterviewTicket) {
								PostRefresh (0);
						} else {
								ShowCashRefreshPopup ();
						}
				}
		}

		private void ShowCashRefreshPopup ()
		{
				var data = new CommonDiamondConfirmPopupData (PriceType.diamond, LangPack.Get ("RecruitRefreshDiaDesc"), LangPack.Get ("Confirm"), DEFAULT_REFRESH_DIAMOND, string.Empty);
				PopupUI popup = null;
				popup = PopupUI.ShowPopup (PopupType.CommonDiamondConfirmPopup, data, delegate {
						// If Cash is too low, the confirm dialog stays open and a second dialog
						// offers the shop on its diamond tab.
						if (DEFAULT_REFRESH_DIAMOND > Wealth.Instance.Cash) {
								SoundManager.instance.PlayUISound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString (), false);
            var data2 = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackDiaDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data2, delegate
            {
                var data3 = new ShopPopupData(ShopPopup.ShopTabMenu.Dia);
                DDUser.ShowShopPopup (data3);
						});
				} else {
						// Enough cash: posts a paid refresh with priceType 1, then closes the
						// confirm dialog.
						PostRefresh (1);
						if (popup) {
								popup.HideUI ();
						}
				}
		}, null);
		}

		private void PostRefresh (int priceType)
		{
				// Locks the cells until the response arrives. Enabled is restored at the end of
				// the callback for every response.
				Enabled = false;
				DDWWW.Instance.Post (Config.URL_HIRE_REFRESH, new Dictionary<string, object> () {
			{ "priceType", priceType },
		}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data) {
						if (data.GetInt ("success") == 1) {
				var result = data.GetJSONObject ("result");
								if (result is object && result.Get ("code") is object) {
										var code = result.GetInt ("code");
										if (code == 0) {
												// Result code 0 opens the diamond refresh dialog.
												// Code 1 means the list was refreshed.
												ShowCashRefreshPopup ();
										} else if (code == 1) {
												Refresh ();
												for (int i = 0; i < m_cells.Length; i++) {
														m_cells [i].ShowRefreshParticle ();
												}
						
												// If any new hire is a dragon of grade 4 or higher,
												// the legendary effect is queued once, after 1
												// second. Invoke finds the method by its name
												// string, so PlayLegendaryEffect must keep that
												// name.
												foreach (KeyValuePair<int, Hire> kv in DDUser.Instance.Hires) {
														var unitData = DragonTable.GetData (kv.Value.dragonId);
														if (unitData && 4 <= unitData.grade) {
																Invoke ("PlayLegendaryEffect", 1.0f);
																break;
														}
												}
										}
								}
						}
						Enabled = true;
				}, true);
		}
		#endregion
}
