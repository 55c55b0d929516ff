/*
 * Fills a post-battle result popup with the score, the current wave and one reward cell per gold,
 * diamond and item total read from StageRewardManager. Reward cells are cloned from the grid's
 * prefab by getCacheCell, which parents them under the grid and records them in m_cells. The
 * number of recorded cells both caps the item list and sets the background height, and the grid is
 * repositioned only after all cells exist. The two click handlers end the battle and return to the
 * tower menu, or open the ranking popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Spine.Unity;

public class InfinityTowerResultPopup : PopupUI
{
	/// <summary>
	/// Upper bound on reward cells; gold and diamond cells count toward it too, since the check
	/// reads m_cells.Count.
	/// </summary>
	const int MAX_REWARD_COUNT = 20;

	/// <summary>
	/// Holds every cell made by getCacheCell; its Count drives both the item cap and the background
	/// height.
	/// </summary>
	List<ColosseumResultCell> m_cells = new List<ColosseumResultCell>();

	[SerializeField] public SkeletonAnimation m_winEffectSpine;

	[Header("Wave")]
	[SerializeField] public UILabel m_waveValueLabel;
	[Header("Gain Score")]
	[SerializeField] public UILabel m_gainScoreLabel;
	[Header("Gain Item")]
	[SerializeField] public ScrollViewGrid m_gainItemScrollViewGrid;

	[SerializeField] public UISprite m_bgSprite;

	public override void SetPopupInfo( PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null )
	{
		InfinityTowerResultPopupData data = popupData as InfinityTowerResultPopupData;
		if( data )
		{
			if( m_gainScoreLabel )
			{
				m_gainScoreLabel.text = string.Format( "{0}", data.score );
			}
			if( m_waveValueLabel )
			{
				// The wave shown comes from the live battle stage, not from the popup data, so it
				// reflects the stage state when the popup opens.
				m_waveValueLabel.text = string.Format( "{0}", Lorneren.BattleStage.Instance.wave );
			}
		}
		// Places the win effect one step above the popup's lowest depth so it draws over the popup
		// background.
		Util.SetSpineDepth( m_winEffectSpine, LowDepth + 1 );

		if( m_gainItemScrollViewGrid )
		{
			// 보상 - 골드
			if( 0 < StageRewardManager.Instance.TotalGold )
			{
				ColosseumResultCell cell = getCacheCell();
				if( cell )
				{
					Lorneren.RewardInfo rewardInfo = new Lorneren.RewardInfo();
					rewardInfo.rewardType = 0/*gold*/;
					rewardInfo.rewardQuantity = StageRewardManager.Instance.TotalGold;
					cell.Show( rewardInfo );
				}
			}
			// 보상 - 다이아
			if( 0 < StageRewardManager.Instance.TotalDiamond )
			{
				ColosseumResultCell cell = getCacheCell();
				if( cell )
				{
					Lorneren.RewardInfo rewardInfo = new Lorneren.RewardInfo();
					rewardInfo.rewardType = 1/*diamond*/;
					rewardInfo.rewardQuantity = StageRewardManager.Instance.TotalDiamond;
					cell.Show( rewardInfo );
				}
			}

			// Items follow gold and diamond, so when the cap is hit the currencies are always
			// among the cells shown.
			foreach( var item in StageRewardManager.Instance.TotalItems )
			{
				ColosseumResultCell cell = getCacheCell();
				if( cell )
				{
					Lorneren.RewardInfo rewardInfo = new Lorneren.RewardInfo();
					rewardInfo.rewardType = 2/*item*/;
					rewardInfo.rewardID = item.Key;
					rewardInfo.rewardQuantity = item.Value;
					cell.Show( rewardInfo );
				}

				// 보상이 화면에 표시되는 갯수를 제한합니다.
				if( MAX_REWARD_COUNT <= m_cells.Count )
				{
					break;
				}
			}

			if( m_bgSprite )
			{
				// Grows the background by 70 per full row of 4 beyond the first cell; for example
				// 6 cells give (6-1)/4 = 1 by integer division, so 514 + 70 = 584, while 0 or 1
				// cells keep 514.
				m_bgSprite.height = 514 + ( Mathf.FloorToInt( Mathf.Min( MAX_REWARD_COUNT, Mathf.Max( 0, m_cells.Count - 1 ) ) ) / 4 * 70 );
			}
			if( m_gainItemScrollViewGrid )
			{
				m_gainItemScrollViewGrid.reposition();
			}
		}

		base.SetPopupInfo( popupType, popupData, okAction, cancelAction, param );
	}

	/// <summary>
	/// Clones the grid's item prefab, attaches it under the grid at unit scale and records it;
	/// returns null when the grid, its prefab or the ColosseumResultCell component is absent, so
	/// callers must null-check.
	/// </summary>
	ColosseumResultCell getCacheCell()
	{
		if( m_gainItemScrollViewGrid && m_gainItemScrollViewGrid.scrollViewItem )
		{
			GameObject go = GameObject.Instantiate( m_gainItemScrollViewGrid.scrollViewItem ) as GameObject;
			ColosseumResultCell cell = go.GetComponent<ColosseumResultCell>();
			if( cell )
			{
				cell.cacheTransform.parent = m_gainItemScrollViewGrid.transform;
				cell.cacheTransform.localScale = Vector3.one;
				m_cells.Add( cell );
				return cell;
			}
		}
		return null;
	}

	public void onClickMain()
	{
		Debug.Log( "onClickMain" );
		SoundManager.instance.PlaySound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );

		// The battle is ended before the popup hides and the tower menu opens, so the menu is
		// shown with the stage already closed.
		Lorneren.BattleStage.Instance.BattleEnd();

		HideUI();

		// 메인으로 나가기
		UI_Singleton<GameLayer>.Instance.ShowInfinityTowerMenuPopup();
	}

	public void onClickRanking()
	{
		SoundManager.instance.PlaySound( SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString() );
		DDUser.Instance.ShowRankingPopup();
	}
}
