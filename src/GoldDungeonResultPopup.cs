/*
 * Result screen for a finished gold dungeon run. It shows the wave reached and one reward cell for
 * each kind of loot gathered by StageRewardManager. Gold comes first, then diamonds, then items.
 * getCacheCell makes each cell by cloning the grid's item template under the grid. After all cells
 * are made, the background height is set from the cell count and the grid is laid out. The main
 * button ends the battle and reopens the gold dungeon menu.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using Lorneren;

public class GoldDungeonResultPopup : PopupUI
{
		public SkeletonAnimation m_winEffectSpine;
		[Header ("Wave")]
		public UILabel m_waveValueLabel;
		[Header ("Gain Item")]
		public ScrollViewGrid m_gainItemScrollViewGrid;
		public UISprite m_bgSprite;


		private List<ColosseumResultCell> m_cells = new List<ColosseumResultCell> ();
		/// <summary>
		/// Item cells stop being added once 20 cells exist. The gold and diamond cells count toward
		/// that total.
		/// </summary>
		private const int MAX_REWARD_COUNT = 20;

		public override void SetPopupInfo (PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
		{
				//Set depth
				Util.SetSpineDepth (m_winEffectSpine, LowDepth + 1);


				Debug.Log("StageRewardManager.Instance.TotalGold");
				Debug.Log(StageRewardManager.Instance.TotalGold);
				Debug.Log(StageRewardManager.Instance.TotalDiamond);

				if (m_waveValueLabel) {
						// Shows the wave number with an "M" after it, such as "12M" for wave 12.
						m_waveValueLabel.text = string.Format("{0}M", Lorneren.BattleStage.Instance.wave);
				}

				if (m_gainItemScrollViewGrid) {
						if (0 < StageRewardManager.Instance.TotalGold) {
								var cell = getCacheCell ();
								if (cell) {
										RewardInfo ri = new RewardInfo ();
										// rewardType 0 marks gold here, 1 diamonds and 2 an item.
										// Only items set rewardID, taken from the item key.
										ri.rewardType = 0;
										ri.rewardQuantity = StageRewardManager.Instance.TotalGold;
		
										cell.Show (ri);
								}
						}
						if (0 < StageRewardManager.Instance.TotalDiamond) {
								var cell = getCacheCell ();
								if (cell) {
										RewardInfo ri = new RewardInfo ();
										ri.rewardType = 1;
										ri.rewardQuantity = StageRewardManager.Instance.TotalDiamond;
		
										cell.Show (ri);
								}
						}
						foreach (KeyValuePair<int, int> kv in StageRewardManager.Instance.TotalItems) {
								var cell = getCacheCell ();
								if (cell) {
										RewardInfo ri = new RewardInfo ();
										ri.rewardType = 2;
										ri.rewardID = kv.Key;
										ri.rewardQuantity = kv.Value;
		
										cell.Show (ri);
								}
								// The cap is checked after each item cell is added, so the loop
								// breaks as soon as the twentieth cell exists.
								if (MAX_REWARD_COUNT <= m_cells.Count) {
										break;
								}
						}

						if (m_bgSprite) {
								// Each row holds 4 cells, and every row after the first adds 70 to
								// the base height of 426. With 6 cells, (6 - 1) / 4 = 1 by integer
								// division, giving 496. One cell or none gives 426.
								m_bgSprite.height = 426 + Mathf.FloorToInt (Mathf.Min (MAX_REWARD_COUNT, Mathf.Max (0, m_cells.Count - 1))) / 4 * 70;
						}

						if (m_gainItemScrollViewGrid) {
								m_gainItemScrollViewGrid.reposition ();
						}
				}

				base.SetPopupInfo (popupType, popupData, okAction, cancelAction, param);
		}

		/// <summary>
		/// Returns a new clone on every call, not a reused cell. Returns null when the grid has no
		/// item template or the clone has no ColosseumResultCell.
		/// </summary>
		private ColosseumResultCell getCacheCell ()
		{
				if (m_gainItemScrollViewGrid && m_gainItemScrollViewGrid.scrollViewItem) {
						var clone = GameObject.Instantiate (m_gainItemScrollViewGrid.scrollViewItem);
						var cell = clone.GetComponent<ColosseumResultCell> ();
						if (cell) {		
								cell.cacheTransform.parent = m_gainItemScrollViewGrid.transform;
								// Scale is set back to one after reparenting under the grid.
								cell.cacheTransform.localScale = Vector3.one;
								m_cells.Add (cell);
								return cell;
						}
				}
				return null;
		}
    
		public void onClickMain ()
		{
				SoundManager.instance.PlaySound (SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString (), false);
				Debug.Log ("onClickMain");
				Lorneren.BattleStage.Instance.BattleEnd ();
				HideUI ();
				UI_Singleton<GameLayer>.Instance.ShowGoldDungeonMenuPopup ();
		}
}
