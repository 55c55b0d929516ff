/*
 * Menu popup for entering the infinity tower. It shows the floor the next run starts on, the
 * tickets held and a countdown to the end of the current day. On open it starts the timer, fills
 * the labels and subscribes to the tower ticket change event. OnDisable removes that subscription.
 * Starting needs a ticket and enough dispositioned dragons; with no ticket, both buttons lead to a
 * diamond purchase dialog.
 */
using UnityEngine;
using System;
using Lorneren;

public class InfinityTowerMenuPopup : PopupUI
{
		public UILabel m_startFloorLabel;
		public UILabel m_ticketValueLabel;
		public TimerUI m_timerUI;

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				// Gives 23:59:59 of the current day. From 09:05:40, adding a day and removing 9
				// hours and 5 minutes leaves midnight plus 40 seconds, and removing 41 seconds
				// more lands on today at 23:59:59.
				DateTime endTime = Timef.time.AddDays (1);
				endTime = endTime.AddHours (-endTime.Hour);
				endTime = endTime.AddMinutes (-endTime.Minute);
				endTime = endTime.AddSeconds (-(endTime.Second + 1));
				if (m_timerUI) {
						m_timerUI.setTextType (TimerUI.TextType.HHMMSS);
						m_timerUI.Reset ();
						m_timerUI.startTimer (endTime, 1.0f);
				}

				Refresh ();
				// Subscribed on every open. OnDisable removes the handler again.
				Wealth.Instance.ChangeInfiniteTowerTicket += Instance_ChangeInfiniteTowerTicket;

				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		public override void Refresh ()
		{
				base.Refresh ();

				if (m_startFloorLabel) {
						// Shows infiniteTowerWave from the user data as the floor the next run
						// starts on.
						m_startFloorLabel.text = string.Format (LangPack.Get ("InfinityTowerStartFloor"), DDUser.Instance.infiniteTowerWave);
				}
				if (m_ticketValueLabel) {
						m_ticketValueLabel.text = string.Format (LangPack.Get ("InfinityTowerTicketFormat"), Wealth.Instance.InfiniteTowerTicket);
				}
		}

		void OnDisable ()
		{
				Wealth.Instance.ChangeInfiniteTowerTicket -= Instance_ChangeInfiniteTowerTicket;
		}

		void Instance_ChangeInfiniteTowerTicket ()
		{
				Refresh ();
		}

		private void showBuyPopup ()
		{
				PopupUI popup = null;
				// The price shown in the dialog comes from goldStageRefreshCost.
				CommonDiamondConfirmPopupData data = new CommonDiamondConfirmPopupData (PriceType.diamond, LangPack.Get ("BuyDescInfinityTowerTicket"), LangPack.Get ("Confirm"), Wealth.Instance.goldStageRefreshCost, LangPack.Get ("BuyTipInfinityTowerTicket"));
				popup = PopupUI.ShowPopup (PopupType.CommonDiamondConfirmPopup, data, delegate {
						// The 2 passed to RefreshDungeonTicket selects the tower ticket. The
						// callback closes the dialog and redraws the labels whether or not success
						// is true.
						Wealth.Instance.RefreshDungeonTicket (delegate (bool success) {
								Debug.Log(Wealth.Instance.InfiniteTowerTicket);
								Debug.Log(Wealth.Instance.infiniteTowerRefreshCost);								
								if (popup) {
										popup.HideUI ();
								}
								Refresh ();
						}, 2);
				}, null);
		}

		#region button event
		public void onClickStart ()
		{
				SoundManager.instance.PlaySound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);
				Debug.Log("onClickStart");

				if (0 < Wealth.Instance.InfiniteTowerTicket) {
						// The same dispositioned dragon minimum as the gold dungeon applies; with
						// too few, only a notice is shown.
						if (Config.GOLD_DUNGEON_TOWER_MIN_DISPOSITION_DRAGON_COUNT > DDUser.Instance.GetDispositionDragonCount ()) {
								var data = new CommonConfirmPopupData (LangPack.Get ("Notice"), LangPack.Get ("DungeonMinDispositionDragonAlert"), LangPack.Get ("Confirm"), string.Empty , CommonConfirmPopup.Type.Confirm);
								PopupUI.ShowPopup (PopupType.CommonConfirmPopup, data);
						} else {
								// Hides the menu, starts the battle, then locks the quick slots
								// and sets the inventory mode for the run.
								HideUI ();
								BattleStage.Instance.BattleStart ();
								UI_Singleton<QuickSlotUI>.Instance.LockAllCell ();
								StatusManager.Instance.inventoryCellDragonMode = InventoryCellDragonMode.EquipNotEnchantAndNotDisposition;
						}
				} else {
						showBuyPopup ();
				}
		}

		public void onClickPlus ()
		{
				SoundManager.instance.PlaySound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);
				// Buying is offered only when no tower tickets remain. While any are left, a
				// message is shown instead.
				if (0 < Wealth.Instance.InfiniteTowerTicket) {
            var data = new CommonMessagePopupData(LangPack.Get("BuyTicketExceptionDesc"));
            PopupUI.ShowPopup(PopupType.CommonMessagePopup, data);
				} else {
						showBuyPopup ();
				}
		}
		#endregion
}
