/*
 * Lets the player choose other owned spirits as material and pour their giveable enchant points
 * into one target spirit. A tap in the possession list adds or removes the cell in both that list
 * and the selected strip. Each change recomputes the point total and the egg piece and divine
 * stone costs against inventory, and records any shortage. Enchant posts the chosen keys. When the
 * reply carries a result, a ready animation runs, any event from it starts a result animation, and
 * when that completes the selections are cleared, the list is rebuilt from inventory and Refresh
 * runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Animation;
using SA.Common.Pattern;


public class SpiritEnchantPointPopup : PopupUI
{
	public PossessionSpiritUI m_possessionSpiritUI;
	public SelectedSpiritsUI m_selectSpiritsUI;
	public UILabel m_gainEnchantPointLabel;
	public UILabel m_enchantScrollValueLabel;
	public UILabel m_eggValueLabel;
	public UILabel m_divineStoneValueLabel;
	public dhUIButton m_enchantButton;
	public SpiritInfoUI m_targetSpiritInfoUI;

	[Header("Current Point")]
	public dzLabelRolling	m_currentPointLabelRolling;
	public TweenScale		m_currentPointTweenScale;

	[Header("Effect")]
	public Spine.Unity.SkeletonAnimation m_readyEffect;
	public Spine.Unity.SkeletonAnimation m_resultEffect;

	[Header("Info")]
	public GameObject m_infoObject;

	public UIPanel m_frontPanel;
	
	private SpiritEnchantPointPopupData m_popupData;
	/// <summary>
	/// Cleared just before the sacrifice request is sent and set back to true only by Refresh, so
	/// onClickEnchant will not post again until the result animation has finished and refreshed.
	/// </summary>
	private bool valid = true;
	/// <summary>
	/// Holds the shortage found by the last updateGainEnchantPointLabel. When several materials are
	/// short, the last check wins: divine stone over egg piece, and egg piece over the enchant
	/// item.
	/// </summary>
	private LackType m_lackType = LackType.None;
	
	public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
	{
		m_popupData = popupData as SpiritEnchantPointPopupData;
		if(m_popupData && m_targetSpiritInfoUI)
		{
			// Depths are layered from LowDepth: spirit info at +1, both spine effects at +5 and
			// the front panel at +6, so the effects draw over the info and the front panel over
			// the effects.
			m_targetSpiritInfoUI.SetDepth(LowDepth + 1);
			m_targetSpiritInfoUI.Show(m_popupData.spirit);
		}
		Util.SetSpineDepth(m_readyEffect,		LowDepth + 5);
		Util.SetSpineDepth(m_resultEffect,		LowDepth + 5);

		if(m_frontPanel)
		{
			m_frontPanel.sortingOrder 			= LowDepth + 6;
			m_frontPanel.depth 					= LowDepth + 6;
		}

		if(m_possessionSpiritUI && m_selectSpiritsUI)
		{
			// Equipped cells are ignored. A cell that is already selected is removed from both
			// lists. Otherwise it joins the possession selection only if the selected strip's Add
			// accepts it, which keeps the two lists in step.
			m_possessionSpiritUI.OnSelect 		= cell => 
			{
				if(cell && !cell.isEquip)
				{
					var inventoryData = cell.Data;
					if(m_possessionSpiritUI.SelectDatas.Contains(inventoryData))
					{
						m_possessionSpiritUI.Unselect(inventoryData);
						m_selectSpiritsUI.UnSelect(inventoryData);
					}
					else if(m_selectSpiritsUI.Add(inventoryData))
						m_possessionSpiritUI.Add(inventoryData);

					updateGainEnchantPointLabel();
				}
			};
			// Removing an entry from the selected strip also has to clear it in the possession
			// list, because every total is computed from the possession list's SelectDatas.
			m_selectSpiritsUI.OnUnselect 		= inventoryData => 
			{
				m_possessionSpiritUI.Unselect(inventoryData);
				updateGainEnchantPointLabel();
			};
		}

		if(m_currentPointLabelRolling)
		{
			// When the rolling number finishes, the scale tween that Refresh played forward is
			// reversed.
			m_currentPointLabelRolling.finishedCallback = () => 
			{
				if(m_currentPointTweenScale)
					m_currentPointTweenScale.PlayReverse();
			};

			if(m_popupData && m_popupData.spirit)
				m_currentPointLabelRolling.InitValue(0, m_popupData.spirit.EnchantPoint);
		}
		// init is true here so that refreshData skips its own list refresh; Refresh on the next
		// line refreshes the list anyway.
		refreshData(true);
		Refresh();
		base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
	}

	public override void Refresh()
	{
		base.Refresh();
		valid = true;
		if(m_popupData && m_popupData.spirit)
		{
			if(m_currentPointLabelRolling)
				m_currentPointLabelRolling.MoveToTime(0, m_popupData.spirit.EnchantPoint);

			if(m_currentPointTweenScale)
				m_currentPointTweenScale.PlayForward();
		}


		if(m_possessionSpiritUI)
		{
			m_possessionSpiritUI.Refresh();
		}
		updateGainEnchantPointLabel();
	}

	void refreshData(bool init = false)
	{
		// Candidates are the inventory entries that hold a spirit, except the target, which is
		// excluded by key so it cannot be used as material on itself.
		if(m_popupData != null && m_popupData.spirit != null)
		{
			var inventoryDatas	 		= new List<InventoryData>();
			foreach(var data in DDUser.Instance.InventoryDatas)
			{
				if(data.Value.Spirit &&	data.Value.Spirit.Key != m_popupData.spirit.Key)
					inventoryDatas.Add(data.Value);
			}
			if(m_possessionSpiritUI)
			{
				m_possessionSpiritUI.Init(inventoryDatas);
				if(!init)
					m_possessionSpiritUI.Refresh();
			}
		}
	}

	void updateGainEnchantPointLabel()
	{
		// Sums over the selected entries that hold a spirit: giveable points, plus egg pieces and
		// divine stones from the Point material row for each spirit's grade. A grade with no row
		// adds points but no material. For example, two spirits whose row asks for 3 egg pieces
		// need 6.
		int gainEnchantPoint 			= 0;
		int unearthMaterial 			= 0;
		int enhanceMaterial 			= 0;
		for(int i = 0 ; i < m_possessionSpiritUI.SelectDatas.Count ; ++i)
		{
			if(m_possessionSpiritUI.SelectDatas[i].Spirit)
			{
				gainEnchantPoint		+= m_possessionSpiritUI.SelectDatas[i].Spirit.GiveableEnchantPoint;
				var data				= SpiritMaterialTable.GetData(SpiritMaterialData.Type.Point, m_possessionSpiritUI.SelectDatas[i].Spirit.SpiritData.grade);
				if(data)
				{
					unearthMaterial		+= data.GetValue(MessageTakeType.item, Config.ITEM_ID_EGG_PIECE);
					enhanceMaterial		+= data.GetValue(MessageTakeType.item, Config.ITEM_ID_DIVINE_STONE);
				}
			}
		}

		// Reset before the checks so that a shortage fixed by deselecting clears.
		m_lackType						= LackType.None;
		if(m_enchantScrollValueLabel)
		{
			int undergo					= m_possessionSpiritUI.SelectDatas.Count;
			int getinvetorymallcnt 		= DDUser.Instance.GetInventoryItemCount(ItemType.Enchant);
			// The label reads owned/needed, with one enchant item needed per selected spirit. It
			// is wrapped in the E33131 tag when short, left plain when nothing is selected, and
			// uses the 21ff31 tag otherwise. For example, 3 selected with 2 owned shows (2/3) in
			// the shortage tag.
			m_enchantScrollValueLabel.text 	= string.Format(undergo > getinvetorymallcnt ? 			"([E33131]{0}[-]/{1})" 	: undergo == 0 ? 		"({0}/{1})" 			: "([21ff31]{0}[-]/{1})",	getinvetorymallcnt, undergo);
			if(undergo > getinvetorymallcnt)
				m_lackType 				= LackType.EnchantPoint;
		}

		if(m_eggValueLabel)					
		{
			int getinvetorymallcnt 		= DDUser.Instance.GetInventoryItemCount(ItemType.EggPiece);
			// Unlike the enchant item label, this one has no plain case: with nothing selected it
			// shows (owned/0) in the 21ff31 tag.
			m_eggValueLabel.text 		= string.Format(unearthMaterial > getinvetorymallcnt ? 	"([E33131]{0}[-]/{1})" 	: 										"([21ff31]{0}[-]/{1})", 	getinvetorymallcnt, unearthMaterial);
			if(unearthMaterial > getinvetorymallcnt)
				m_lackType 				= LackType.EggPiece;
		}
		if(m_divineStoneValueLabel)					
		{
			int getinvetorymallcnt 		= DDUser.Instance.GetInventoryItemCount(ItemType.DivineStone);
			m_divineStoneValueLabel.text 	= string.Format(enhanceMaterial > getinvetorymallcnt ? 	"([E33131]{0}[-]/{1})" 	: 										"([21ff31]{0}[-]/{1})", 	getinvetorymallcnt, enhanceMaterial);
			if(enhanceMaterial > getinvetorymallcnt)
				m_lackType 				= LackType.DivineStone;
		}

		if(m_gainEnchantPointLabel)
		{
			m_gainEnchantPointLabel.text = string.Format(LangPack.Get("GiveableEnchantPoint"), gainEnchantPoint);
		}
	}

	void showReadyEffect()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "spirit_ready");
		if(m_readyEffect)
		{
			m_readyEffect.gameObject.SetActive(true);
			m_readyEffect.Initialize(true);
			// Any Spine event raised by the ready animation starts the result effect. The handler
			// is attached before SetAnimation so that the first events are caught.
			m_readyEffect.state.Event		+= delegate(Spine.TrackEntry trackEntry, Spine.Event e)
			{
				showResultEffect();
			};

			m_readyEffect.state.SetAnimation(0, "animation", false);
		}
	}

	void showResultEffect()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "attack_magic");

		if(m_resultEffect)
		{
			m_resultEffect.gameObject.SetActive(true);
			m_resultEffect.Initialize(true);
			// On completion, both lists are emptied and the candidate list is rebuilt from the
			// current inventory. Refresh then sets valid back to true.
			m_resultEffect.state.Complete	+= delegate(Spine.TrackEntry trackEntry)
			{
				if(m_selectSpiritsUI)
					m_selectSpiritsUI.Clear();
				if(m_possessionSpiritUI)
					m_possessionSpiritUI.Clear();
				refreshData(true);
				Refresh();
			};

			m_resultEffect.state.SetAnimation(0, "animation", false);
		}
	}

	public void onClickEnchant()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		// The keys come from every selected entry's Spirit, so every entry in the selection is
		// expected to hold a spirit.
		if(valid && m_popupData && m_popupData.spirit && m_possessionSpiritUI)
		{
			var keys						= new List<int>();
			for(int i = 0 ; i < m_possessionSpiritUI.SelectDatas.Count ; ++i)
			{
				keys.Add(m_possessionSpiritUI.SelectDatas[i].Spirit.Key);
			}

			if(0 < keys.Count)
			{
				// For LackType.Item, offers to open the item tab of the shop and runs Refresh from
				// the shop popup's callback. Any other shortage shows a message that names it by
				// its enum name looked up in the language pack.
				if(m_lackType == LackType.Item)
				{
					var data				= new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackItemDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
					ShowPopup(PopupType.CommonConfirmPopup, data, 
						delegate {
							ShopPopupData shopPopupData		= new ShopPopupData(ShopPopup.ShopTabMenu.Item);
							DDUser.ShowShopPopup(shopPopupData, null,
								delegate {
									Refresh();
								});
						});
				}
				else if(m_lackType != LackType.None)
				{
					var data				= new CommonMessagePopupData(string.Format(LangPack.Get("LackDesc"), LangPack.Get(m_lackType.ToString())));
					ShowPopup(PopupType.CommonMessagePopup, data);
				}
				else
				{
					// valid is cleared first; the post sends type 2, the target's key and the
					// material keys.
					valid					= false;
					DDUser.Instance.SynchronizationPost(Config.URL_SOUL_SACRIFICE, new System.Collections.Generic.Dictionary<string, object>{
						{"type", 					2},
						{"mainSoulId",				m_popupData.spirit.Key},
						{"materialSoulIds", 		keys},
					}, delegate(DDWWW.HttpStatus httpStatus, JSONObject data)
					{
						// The effects, and with them the later Refresh, play only when success is
						// 1 and a result object is present.
						if(data.GetInt("success") == 1)
						{
							JSONObject jsonResult 	= data.GetJSONObject("result");
							if(jsonResult != null)
							{
								showReadyEffect();
							}
						}
					}, true);
				}
			}
		}
	}

	public void onClickInfo()
	{
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
		if(m_infoObject)
		{
			// Toggles the info panel each time it is tapped.
			m_infoObject.SetActive(!m_infoObject.activeSelf);
		}
	}
}
