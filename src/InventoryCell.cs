/*
 * Drives one slot of the inventory grid. It shows a unit, item or spirit entry with its element
 * badge, grade background, icon, equipped marker, new badge and count, and offers use and enchant
 * buttons for it. Select and Unselect switch the highlight and buttons, and _setLayout calls one
 * of them based on the inventory UI's current selection, so any relayout also settles selection.
 * Use sends an item to combining, crafting or consumption, a unit into or out of the battle
 * disposition, and a spirit to a level-up popup after a server check. Refreshes come from
 * disposition and quick-slot events and from the bound data's OnChange.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using Spine.Unity;
using Lorneren;

public class InventoryCell : AbstractInventoryCell
{
    public GameObject m_selectObject;
    public GameObject m_extraObject;
    public GameObject m_useObject;
    public GameObject m_deathObject;
    public GameObject m_equipObject;
    public GameObject m_badgeObject;
    public GameObject m_enchantObject;
    public UISprite m_dragonTexture;
    public UISprite m_colorBgSprite;
    public UISprite m_elementalSprite;
    public SkeletonAnimation m_itemReadyEffect;
    public SkeletonAnimation m_itemOpenEffect;
    public UILabel m_useLabel;
	
    [HideInInspector]
    public int Row         { get { return Data.Row; } }
	
    [HideInInspector]
    public int Col         { get { return Data.Col; } }
	
    [HideInInspector]
    public bool isExtra;
	
	// Use this for initialization
	void Start () 
	{
		// A disposition change refreshes every cell, while the quick-slot handlers refresh only
		// when the changed slot's Key matches this cell's entry.
		DDUser.Instance.OnChangeDispositionDragon += (index, unit) => { Refresh(); };
		UI_Singleton<QuickSlotUI>.Instance.OnEquipQuickSlot += data => { if(Data && Data.Data && data.Key == Data.Data.Key) Refresh(); };
		UI_Singleton<QuickSlotUI>.Instance.OnUnequipQuickSlot += data => { if(Data && Data.Data && data.Key == Data.Data.Key) Refresh(); };
    }
	
    public void SetIndex(int index)
    {
        Index = index;
    }
	
    /// <summary>
    /// Sets the index and the locked state in one call.
    /// </summary>
    public void SetIndex(int index, bool isLock)
    {
        Index = index;
        setExtra(isLock);
    }
	
    public void setExtra(bool isExtra)
    {
        // m_extraObject is toggled only on an actual change, so repeated calls with the same value
        // do nothing.
        if(this.isExtra != isExtra)
        {
            this.isExtra = isExtra;
            if(m_extraObject)
                m_extraObject.SetActive(isExtra);
        }
    }
	
    protected override void _setLayout()
    {
        base._setLayout();
        // Comparing with the inventory UI's selection lets a relayout restore or clear the
        // highlight when a reused cell now holds a different entry.
        if(UI_Singleton<InventoryUI>.Instance.SelectInventoryData == Data)
        {
            Select();
        }
        else
        {
            Unselect();
        }
        if(m_useObject)
            m_useObject.SetActive(IsSelect && VisibleUseButton);

        // Keeps the enchant button only if the cell is selected and Select left it on; otherwise
        // Unselect has already turned it off.
        if(m_enchantObject)
            m_enchantObject.SetActive(IsSelect && m_enchantObject.activeSelf);
        if(m_elementalSprite)
        {
            Elemental elemental = Elemental.None;
            if(Data)
            {
                // Units take precedence over spirits; an item keeps Elemental.None.
                if(Data.Unit)       elemental = Data.Unit.Elemental;
                else if(Data.Spirit)    elemental = Data.Spirit.Elemental;
            }
            // None and Egg both hide the badge.
            m_elementalSprite.cachedGameObject.SetActive(elemental != Elemental.None && elemental != Elemental.Egg);
            if(m_elementalSprite.cachedGameObject.activeSelf)
            {
                // The badge is grayed when no stage is current, or when the current stage limits
                // use to a different element; a stage whose UseElemental is None accepts every
                // element. For example, element A on a stage restricted to element B gets the gray
                // sprite.
                bool aIsGray = !(UI_Singleton<StageUI>.Instance.CurrentStageData &&
                    (UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental == Elemental.None || UI_Singleton<StageUI>.Instance.CurrentStageData.UseElemental == elemental));
                // The sprite name is built from the element's lowercased enum name, with or
                // without the gray suffix.
                m_elementalSprite.spriteName = string.Format(aIsGray?"attribute_{0}_small_gray":"attribute_{0}_small", elemental.ToString().ToLower());
            }
        }
        Unit uu = Data?Data.Unit:null;
        Item iu = Data?Data.Item:null;
        Spirit su = Data?Data.Spirit:null;
        if(m_colorBgSprite)
        {
            m_colorBgSprite.cachedGameObject.SetActive(uu || su);
            // Grade stays 0 when the entry is neither a unit nor a spirit, and the background is
            // hidden in that case.
            int grade = 0;
            if(uu)  grade = uu.UnitData.grade;
            else if(su) grade = su.SpiritData.BgGrade;
            m_colorBgSprite.spriteName = string.Format("cha_back_{0}", grade);
        }
        if(m_dragonTexture)
        {
            m_dragonTexture.cachedGameObject.SetActive(uu || su);
            if(uu) m_dragonTexture.spriteName = uu.IconFileName;
            else if(su) m_dragonTexture.spriteName = su.SpiritData.IconFileName;
        }
        // The equipped marker shows for a unit in the battle disposition, an item assigned to a
        // quick slot, or an equipped spirit.
        if(m_equipObject)
            m_equipObject.SetActive((uu && DDUser.Instance.isDispositionDragon(uu)) || (iu && DDUser.Instance.GetQuickSlotData(iu)) || DDUser.Instance.IsEquipSpirit(su));
        if(m_badgeObject)
            m_badgeObject.SetActive(Data && Data.Data && Data.Data.isNewItem);
        if(m_countLabel)
        {
            // The count appears only for items that can stack above one.
            m_countLabel.cachedGameObject.SetActive(m_data && m_data.Item && m_data.Item.MaxCount > 1);
        }
    }
	
    public override void Show(InventoryObject data)
    {
        // Removes onChange from the currently bound data's inner Data before base.Show rebinds,
        // then attaches it to the incoming object, so the cell refreshes when its entry changes.
        if(null != m_data && null != m_data.Data)
            m_data.Data.OnChange -= onChange;

        base.Show(data);

        if(null != data)
            data.OnChange += onChange;
    }

    void onChange()
    {
        Refresh();
    }
	
    public bool IsSelect
    {
        // Selection is read from the highlight object's visibility; without that object the cell
        // never counts as selected.
        get { return m_selectObject ? m_selectObject.activeSelf : false; }
    }
	
    public override void Select()
    {
        // The label follows the same branching as Use(Action<bool>): release or place for units;
        // combine, produce or use for items; level up for spirits.
        if(m_useLabel)
        {
            if(Data && Data.Data)
            {
                if(Data.Unit)
                {
                    if(DDUser.Instance.isDispositionDragon(Data.Unit))
                    {
                        m_useLabel.text = LangPack.Get("ReleaseDisposition");
                    }
                    else
                    {
                        m_useLabel.text = LangPack.Get("BattleDisposition");
                    }
                }
                else if(Data.Item)
                {
                    // Combining is checked before the recipe, the same order Use follows.
                    if(0 < Data.Item.ItemData.CombinePossibleItem)
                    {
                        m_useLabel.text = LangPack.Get("Combine");
                    }
                    else if(0 < Data.Item.ItemData.RecipeID)
                    {
                        m_useLabel.text = LangPack.Get("Produce");
                    }
                    else
                    {
                        m_useLabel.text = LangPack.Get("Using");
                    }
                }
                else if(Data.Spirit)
                {
                    m_useLabel.text = LangPack.Get("onLevelUp");
                }
                else
                {
                    m_useLabel.text = LangPack.Get("Using");
                }
            }
            else
            {
                m_useLabel.text = LangPack.Get("Using");
            }
        }
	
        if(m_selectObject)
            m_selectObject.SetActive(true);
	
        if(m_useObject)
            m_useObject.SetActive(VisibleUseButton);
	
        // The entry must be a unit or a spirit. The enchant button then shows unless a PvP search,
        // room creation or battle is running or the dragon mode excludes enchanting. Even in those
        // cases it still shows for a unit outside the disposition or for an unequipped spirit.
        if(m_enchantObject)
            m_enchantObject.SetActive(
                Data && (Data.Unit || Data.Spirit) &&
                (!(UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Search ||
                UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.CreateRoom ||
                UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle ||
                StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchant ||
                StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchantAndNotDisposition) ||
                (Data.Unit && !DDUser.Instance.isDispositionDragon(Data.Unit)) ||
                (Data.Spirit && !DDUser.Instance.IsEquipSpirit(Data.Spirit))
            ));
    }
	
    public override void Unselect()
    {
        if(m_selectObject)
            m_selectObject.SetActive(false);
	
        if(m_useObject)
            m_useObject.SetActive(false);
	
        if(m_enchantObject)
            m_enchantObject.SetActive(false);
    }
	
    public bool VisibleUseButton
    {
        get
        {
            if(Data == null)
                return false;
	
            // In a PvP stage an item qualifies only if it is flagged PvpValid or can be combined.
            // Elsewhere it must be consumable, combinable or craftable from a recipe.
            if(Data.Item)
            {
                var temp = Data.Item.ItemData;
                if(Lorneren.BattleStage.Instance.isPVPStage)
                {
                    if(temp.PvpValid || 0 < Data.Item.ItemData.CombinePossibleItem)
                        return true;
                }
                else
                {
                    if(temp.Consumable || 0 < Data.Item.ItemData.CombinePossibleItem || 0 < Data.Item.ItemData.RecipeID)
                        return true;
                }
            }
            else if(Data.Unit || Data.Spirit)
            {
                // Units and spirits are blocked during PvP search, room creation and battle. Units
                // are also blocked in the two dragon modes that forbid disposition, while spirits
                // ignore the mode.
                if(UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.Search &&
                   UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.CreateRoom &&
                   UI_Singleton<PvpUI>.Instance.status != PvpUI.Status.Battle
                   && (!Data.Unit || (StatusManager.Instance.inventoryCellDragonMode != InventoryCellDragonMode.NotDisposition && StatusManager.Instance.inventoryCellDragonMode != InventoryCellDragonMode.EquipNotEnchantAndNotDisposition)))
                    return true;
            }
	
            return false;
        }
    }
	
    /// <summary>
    /// Changes the item's count by count and redraws the label; the label is redrawn even when no
    /// item is bound.
    /// </summary>
    public void Add(int count)
    {
        if(null != m_data && null != m_data.Item)
        {
            m_data.Item.Add(count);
        }
        updateCountLabel();
    }
	
    /// <summary>
    /// Clears the entry's inner data but keeps the wrapper, then relays out so the cell shows as
    /// empty.
    /// </summary>
    public override void Remove()
    {
        if(null != m_data)
        {
            m_data.Data = null;
        }
        _setLayout();
    }
	
    /// <summary>
    /// Consumes v units through the item. The callback gets true only when the item returns
    /// non-null data, and in that case the layout, count label and ready effect are refreshed
    /// first. With no item bound, the callback receives false at once.
    /// </summary>
    public void Use(int v, System.Action<bool> finishedCallback = null)
    {
        if(null != m_data && null != m_data.Item)
        {
            m_data.Item.Use(v, itemData => {
			                   if(null != itemData)
			                   {
			                   	_setLayout();
			                   	updateCountLabel();
								ShowItemReadyEffect();
			                   }
			                   if(null != finishedCallback)
			                   	finishedCallback(null != itemData);
									
			               });
        }
        else if(null != finishedCallback)
            finishedCallback(false);
    }
	
	public void ShowItemReadyEffect()
	{
		if (m_itemReadyEffect)
		{
			// The object is activated and the skeleton reinitialized so the single-shot animation
			// restarts from its first frame.
			m_itemReadyEffect.gameObject.SetActive(true);
			m_itemReadyEffect.Initialize(true);
			m_itemReadyEffect.state.SetAnimation(0, "animation", false);
		}
		// The sound plays even when no effect object is assigned.
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "item_ready", false);
	}
	
	public void ShowItemOpenEffect()
	{
		if (m_itemOpenEffect && Data)
		{
			// Non-unit entries use skin 1, and a unit uses its grade; for example, a grade 3 unit
			// selects skin 3.
			int grade = 1;
			if (Data.Unit)
				grade = Data.Unit.UnitData.grade;
			
			m_itemOpenEffect.gameObject.SetActive(true);
			m_itemOpenEffect.initialSkinName = string.Format("{0}",grade);
			m_itemOpenEffect.Initialize(true);
			m_itemOpenEffect.state.SetAnimation(0, "animation", false);
		}
		SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "item_open", false);
	}
	
    void updateCountLabel()
    {
        if(m_countLabel && null != m_data && null != m_data.Data)
        {
            m_countLabel.text = string.Format("{0}", m_data.Data.count);
        }
    }
	
    /// <summary>
    /// Data must be non-null, since Data.Item is read without a check. finishedCallback is invoked
    /// on the consume path, on the unit place and release paths, and when the entry is none of
    /// item, unit or spirit. The popup and spirit branches never call it.
    /// </summary>
    public void Use(Action<bool> finishedCallback)
    {
        if(Data.Item)
        {
            if(0 < Data.Item.ItemData.CombinePossibleItem)
            {
                //조합
                ItemCombinePopupData data = new ItemCombinePopupData(Data.Item);
                PopupUI.ShowPopup(PopupType.ItemCombinePopup, data, null, null);
            }
            else if(0 < Data.Item.ItemData.RecipeID)
            {
                //제작
                DragonCraftPopupData data = new DragonCraftPopupData(Data.Item);
                PopupUI.ShowPopup(PopupType.DragonCraftPopup, data, null, null);
            }
            else
            {
                Use(1, finishedCallback);
            }
        }
        else if(Data.Unit)
        {
            if(DDUser.Instance.isDispositionDragon(Data.Unit))
            {
                // After the release, the cell refreshes, reports the result and then saves the
                // disposition locally, whatever success is.
                DDUser.Instance.ReleaseDispositionDragon(Data.Unit,
                                                         success => {
                                                         Refresh();
                                                         if(finishedCallback != null)
                                                         	finishedCallback(success);
                                                         DDUser.Instance.SaveLocalDispositionDragonData();
                                                     });
            }
            else if(10 > DDUser.Instance.GetDispositionDragonCount())
            {
                // A dragon goes into a free slot only while fewer than 10 are placed: with 9
                // placed it takes the empty slot, and with 10 the disposition popup opens instead.
                DDUser.Instance.SetDispositionDragon(Data.Unit,
                                                     DDUser.Instance.GetEmptyDispositionDragonSlot(),
                                                     success => {
                                                     Refresh();
                                                     if(finishedCallback != null)
                                                     	finishedCallback(success);
                                                     DDUser.Instance.SaveLocalDispositionDragonData();
                                                 });
            }
            else
            {
                DragonDispositionPopupData data = new DragonDispositionPopupData(Data.Unit);
                PopupUI.ShowPopup(PopupType.DragonDispositionPopup, data, null, null);
            }
        }
        else if(Data.Spirit)
        {
            // Data.Spirit is read again when the response arrives, so the popup uses whatever
            // spirit the cell holds at that moment; nothing opens unless the server reports
            // success 1.
            DDUser.Instance.SynchronizationPost(
                Config.URL_SOUL_INFO,
                new Dictionary<string, object>()
                {
                    {"hasSoulId", Data.Spirit.Key}
                },
                (httpStatus, data) => {
                if(data.GetInt("success") == 1)
                {
                    SpiritLevelUpPopupData popupData = new SpiritLevelUpPopupData(Data.Spirit, null);
                    PopupUI.ShowPopup(PopupType.SpiritLevelUpPopup, popupData, null, null);
                }
            }, true);
        }
        else if(null != finishedCallback)
            finishedCallback(false);
    }
	
    public void onClickUse()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        // No callback is passed, so the result of the use is not reported.
        Use(null);
    }
	
    public void onClickEnchant()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        // Units take precedence over spirits; items open no enchant popup.
        if(Data)
        {
            if(Data.Unit)
            {
                DragonEnchantPopupData popupData = new DragonEnchantPopupData(Data.Unit, null);
                PopupUI.ShowPopup(PopupType.DragonEnchantPopup, popupData, null, null);
            }
            else if(Data.Spirit)
            {
                SpiritEnchantPopupData popupData = new SpiritEnchantPopupData(Data.Spirit, null);
                PopupUI.ShowPopup(PopupType.SpiritEnchantPopup, popupData, null, null);
            }
        }
    }
	
    public override void onClick()
    {
        base.onClick();
        // A locked extra cell runs the base click but is never selected.
        if(isExtra == false)
        {
            // Clicking clears the new flag before the cell is handed to the inventory UI as the
            // selection.
            if(Data && Data.Data && Data.Data.isNewItem)
                Data.Data.SetNew(false, true);
            UI_Singleton<InventoryUI>.Instance.onSelectCell(this, null);
        }
    }
}
