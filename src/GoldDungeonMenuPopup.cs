/*
 * Menu popup for entering the gold dungeon. It shows how many tickets the player holds and a
 * countdown to the end of the current day. On open it starts the timer, fills the label and
 * subscribes to the ticket change event so the label stays current. OnDisable removes that
 * subscription. Starting the dungeon needs a ticket and enough dispositioned dragons; with no
 * ticket, both buttons lead to a diamond purchase dialog.
 */
using UnityEngine;
using System;
using Lorneren;

public class GoldDungeonMenuPopup : PopupUI
{
		public UILabel m_ticketValueLabel;
		public TimerUI m_timerUI;

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				// Gives 23:59:59 of the current day. From 14:30:20, adding a day gives the next
				// day at 14:30:20. Removing 14 hours and 30 minutes leaves midnight plus 20
				// seconds, and removing 21 seconds more lands on today at 23:59:59.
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
				Wealth.Instance.ChangeGoldDungeonTicket += Instance_ChangeGoldDungeonTicket;

				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		public override void Refresh ()
		{
				base.Refresh ();
				if (m_ticketValueLabel) {
						m_ticketValueLabel.text = string.Format (LangPack.Get ("GoldDungeonTicketFormat"), Wealth.Instance.GoldDungeonTicket);
				}
		}

		void OnDisable ()
		{
				Wealth.Instance.ChangeGoldDungeonTicket -= Instance_ChangeGoldDungeonTicket;
		}

		void Instance_ChangeGoldDungeonTicket ()
		{
				Refresh ();
		}

		private void showBuyPopup ()
		{
				PopupUI popup = null;
				CommonDiamondConfirmPopupData data = new CommonDiamondConfirmPopupData (PriceType.diamond, LangPack.Get ("BuyDescGoldDungeonTicket"), LangPack.Get ("Confirm"), Wealth.Instance.goldStageRefreshCost, LangPack.Get ("BuyTipGoldDungeonTicket"));
				// popup is assigned when ShowPopup returns. The confirm callback runs later, so it
				// sees the real popup and can close it.
				popup = PopupUI.ShowPopup (PopupType.CommonDiamondConfirmPopup, data, delegate {
						// The 1 passed to RefreshDungeonTicket selects the gold dungeon ticket;
						// the infinity tower menu passes 2. The callback closes the dialog and
						// refreshes whether or not success is true.
						Wealth.Instance.RefreshDungeonTicket (delegate (bool success) {
								if (popup) {
										popup.HideUI ();
								}
								Refresh ();
						}, 1);
				}, null);
		}

		#region button event
		public void onClickStart ()
		{
				SoundManager.instance.PlaySound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);
                    
				if (0 < Wealth.Instance.GoldDungeonTicket) {
						// Needs at least GOLD_DUNGEON_TOWER_MIN_DISPOSITION_DRAGON_COUNT
						// dispositioned dragons; with fewer, a notice is shown and nothing starts.
						if (Config.GOLD_DUNGEON_TOWER_MIN_DISPOSITION_DRAGON_COUNT > DDUser.Instance.GetDispositionDragonCount ()) {
                var data = new CommonConfirmPopupData (LangPack.Get ("Notice"), LangPack.Get ("DungeonMinDispositionDragonAlert"), LangPack.Get ("Confirm"), string.Empty, CommonConfirmPopup.Type.Confirm);
                PopupUI.ShowPopup (PopupType.CommonConfirmPopup, data);
						} else {
								// The menu hides before the battle starts. The quick slots are
								// then locked and the inventory mode is switched for the run.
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

				// Buying is offered only when no tickets remain. While any are left, a message is
				// shown instead.
				if (0 < Wealth.Instance.GoldDungeonTicket) {
            var data = new CommonMessagePopupData(LangPack.Get("BuyTicketExceptionDesc"));
            PopupUI.ShowPopup(PopupType.CommonMessagePopup, data);
				} else {
						showBuyPopup ();
				}
		}
		#endregion
}
