/*
 * Fills a popup with one dragon's details from the DragonDetailInfoPopupData it receives: info
 * view, stat graph, captured-stage text, team-bonus thumbnails, spirit slots and the enabled state
 * of the disposition, enchant, ascension and combine buttons. SetPopupInfo does the full first
 * setup, including layer depths and spirit-cell click handlers, and only then hands on to the base
 * popup. Refresh, which onRevival, onDeath and RefreshAllLayout call, redraws the same parts from
 * the stored data, but decides button states from the battle stage's PVP flag rather than the PvP
 * UI status and inventory mode. The click handlers open child popups for the same dragon, and
 * several of them pass this popup along.
 */
using System;
using UnityEngine;

public class DragonDetailInfoPopup : PopupUI
{
    public DragonInfoUI m_dragonInfoUI;

    /// <summary>
    /// Spine effect played by ShowRevivalEffect; its renderer is put at LowDepth + 5 so it sorts
    /// above the front panel at LowDepth + 2.
    /// </summary>
    public Spine.Unity.SkeletonAnimation m_revivalEffectSpine = null;

    public Spine.Unity.SkeletonAnimation m_revivalSpine = null;
    public UIPanel m_revivalPanel;
    public UIPanel m_frontPanel;
    public GameObject m_equipObject;
    public GameObject m_capturedObject;
    public TimerUI m_revivalTimerUI;
    public DragonStatGraphUI m_dragonStatGraphUI;
    public UILabel m_capturedLabel;
    public dhUIButton m_dispositonButton;
    public dhUIButton m_ascensionButton;
    public dhUIButton m_enchantButton;
    public dhUIButton m_combineButton;

    /// <summary>
    /// Sorted at LowDepth + 1 in SetPopupInfo, the same offset the stat graph gets.
    /// </summary>
    public MeshRenderer m_revivalMeshRenderer;

    [Header("Awaken")]
    public GameObject m_awakenObject;

    [Header("Team Bonus")]
    public TeamBonusThumbnailUI[] m_teamBonusThumbnailUIs;

    [Header("Spirit Slots")]
    public SpiritCell[] m_spiritSlotCells;
    /// <summary>
    /// Shown while no spirit slot holds a non-null spirit.
    /// </summary>
    public GameObject m_spiritEmptyArrow;

    /// <summary>
    /// Set by SetPopupInfo and read by every later method; updateCaptured and the enchant and
    /// ascension handlers use it without a null check, so they rely on SetPopupInfo having received
    /// a DragonDetailInfoPopupData.
    /// </summary>
    DragonDetailInfoPopupData m_popupData = null;

    /// <summary>
    /// Latches on the first onClickAwaken so the awaken thumbnail is requested once per popup
    /// instance.
    /// </summary>
    bool isViewAwaken = false;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        // The cast yields null for any other PopupData type, and the check below then skips all
        // dragon-specific setup so only the base setup runs.
        DragonDetailInfoPopupData dragonDetailInfoPopupData = popupData as DragonDetailInfoPopupData;
        m_popupData = dragonDetailInfoPopupData;
        if (m_popupData)
        {
            if (m_dragonInfoUI)
            {
                m_dragonInfoUI.Show(dragonDetailInfoPopupData.dragon, LowDepth);
            }

            // Dragons with the Jimon enchant type get no stat graph.
            if (dragonDetailInfoPopupData.dragon.UnitData.enchantType != EnchantType.Jimon)
            {
                if (m_dragonStatGraphUI)
                {
                    m_dragonStatGraphUI.Show(dragonDetailInfoPopupData.dragon, LowDepth + 1);
                }
            }

            // Layering used here: info UI at LowDepth, stat graph and revival mesh at LowDepth +
            // 1, front panel at LowDepth + 2, revival effect at LowDepth + 5.
            if (m_frontPanel)
            {
                m_frontPanel.sortingOrder = LowDepth + 2;
                m_frontPanel.depth = LowDepth + 2;
            }

            if (m_equipObject)
            {
                // The equip marker shows whether the user's disposition contains this dragon.
                m_equipObject.SetActive(DDUser.Instance.isDispositionDragon(dragonDetailInfoPopupData.dragon));
            }

            if (m_revivalEffectSpine)
            {
                MeshRenderer meshRenderer = m_revivalEffectSpine.GetComponent<MeshRenderer>();
                if (meshRenderer)
                {
                    meshRenderer.sortingOrder = LowDepth + 5;
                }
            }

            if (m_revivalMeshRenderer)
            {
                m_revivalMeshRenderer.sortingOrder = LowDepth + 1;
            }

            // Must come after m_popupData is assigned, because updateCaptured reads the dragon
            // from it.
            updateCaptured();

            // Ascension needs enchant of at least 1 and a dragon that is not immortal; during PvP
            // search, room creation or battle it is blocked only if this dragon is placed, so an
            // unplaced dragon stays eligible.
            if (m_ascensionButton)
                m_ascensionButton.Enabled = 0 < dragonDetailInfoPopupData.dragon.enchant &&
                                            !dragonDetailInfoPopupData.dragon.Immortality &&
                                            !(
                                            (UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Search ||
                                            UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.CreateRoom ||
                                            UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle) &&
                                            DDUser.Instance.isDispositionDragon(dragonDetailInfoPopupData.dragon));


            // Disposition is disabled in any of the three PvP states or in either inventory mode
            // that excludes disposition, whichever dragon is shown.
            if (m_dispositonButton)
                m_dispositonButton.Enabled = !(UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Search ||
                                                UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.CreateRoom ||
                                                UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle ||
                                                StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchantAndNotDisposition ||
                                                StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.NotDisposition
                                                );

            // Disabled only when the dragon is placed and either PvP is in one of the three states
            // or the inventory mode is one of the two EquipNotEnchant modes; a placed dragon in
            // EquipNotEnchant mode outside PvP is disabled, an unplaced one is enabled.
            if (m_enchantButton)
                m_enchantButton.Enabled = !(
                                            (UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Search ||
                                            UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.CreateRoom ||
                                            UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle ||
                                            StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchant ||
                                            StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchantAndNotDisposition
                                            ) &&
                                            DDUser.Instance.isDispositionDragon(dragonDetailInfoPopupData.dragon)
                                            );

            // Combine needs enchant 4 or more and a dragon that is not immortal; the awaken marker
            // below uses 4 to 9, so at enchant 10 combine stays enabled while the marker hides.
            if (m_combineButton)
                m_combineButton.Enabled = 4 <= dragonDetailInfoPopupData.dragon.enchant && !dragonDetailInfoPopupData.dragon.Immortality;

            if (m_awakenObject)
            {
                m_awakenObject.SetActive(4 <= m_popupData.dragon.enchant && m_popupData.dragon.enchant < 10);
            }

            // Buff_ID may be null or shorter than the thumbnail array, and both are checked before
            // indexing; with two buff IDs the third thumbnail onward is hidden.
            for (int i = 0; i < m_teamBonusThumbnailUIs.Length; i++)
            {
                if (dragonDetailInfoPopupData.dragon.UnitData.Buff_ID != null &&
                    i < dragonDetailInfoPopupData.dragon.UnitData.Buff_ID.Length &&
                    0 < dragonDetailInfoPopupData.dragon.UnitData.Buff_ID[i])
                    m_teamBonusThumbnailUIs[i].Show(dragonDetailInfoPopupData.dragon.UnitData.Buff_ID[i]);
                else
                    m_teamBonusThumbnailUIs[i].Hide();
            }

            bool hasEquippedSpirit = false;
            for (int i = 0; i < m_spiritSlotCells.Length; i++)
            {
                // Cells at or above SoulMax are deactivated, e.g. SoulMax 2 with four cells hides
                // cells 2 and 3.
                m_spiritSlotCells[i].cacheGameObject.SetActive(m_popupData.dragon.UnitData.SoulMax > i);
                m_spiritSlotCells[i].Index = i;
                // Handler is reassigned on each SetPopupInfo call; it opens the spirit disposition
                // popup unless the dragon is placed while PvP is active or the inventory mode
                // blocks enchanting, the same rule as the enchant button.
                m_spiritSlotCells[i].OnClick = (SpiritCell cell) =>
                {
                    if (!(UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Search ||
                          UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.CreateRoom ||
                          UI_Singleton<PvpUI>.Instance.status == PvpUI.Status.Battle ||
                          StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchant ||
                          StatusManager.Instance.inventoryCellDragonMode == InventoryCellDragonMode.EquipNotEnchantAndNotDisposition
                         ) ||
                        !DDUser.Instance.isDispositionDragon(m_popupData.dragon))
                    {
                        var spiritDispositionPopupData = new SpiritDispositionPopupData(m_popupData.dragon, this);
                        PopupUI popup = ShowPopup(PopupType.SpiritDispositionPopup, spiritDispositionPopupData);
                        // Redraws the inventory list once the spirit popup is destroyed.
                        popup.onDestoryCallback = () =>
                        {
                            UI_Singleton<InventoryUI>.Instance.Refresh();
                        };
                    }
                };
                if (m_popupData.dragon.UnitData.SoulMax > i)
                {
                    // A slot may be missing from EquipSpirit or map to null; both end up as an
                    // empty cell, and only a non-null spirit counts as equipped.
                    if (m_popupData.dragon.EquipSpirit.ContainsKey(i))
                    {
                        Spirit spirit = m_popupData.dragon.EquipSpirit[i];                        
                        m_spiritSlotCells[i].Show(spirit);
                        // The flag becomes true once any equipped spirit is non-null and stays
                        // true for the remaining slots.
                        hasEquippedSpirit = hasEquippedSpirit || !(null == spirit);
                    }
                    else
                    {
                        m_spiritSlotCells[i].Show(null);
                    }
                }
            }

            // The arrow appears only when the dragon has at least one spirit slot and none of them
            // holds a spirit.
            if (m_spiritEmptyArrow)
                m_spiritEmptyArrow.SetActive(!hasEquippedSpirit && 0 < m_popupData.dragon.UnitData.SoulMax);
        }

        // Base setup runs last, after the dragon fields are filled, and also runs when the cast
        // failed.
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    /// <summary>
    /// Revival and death both redraw through Refresh; OnDestroy removes these two handlers from the
    /// dragon's OnRevival and OnDeath events.
    /// </summary>
    void onRevival()
    {
        this.Refresh();
    }

    public void onDeath()
    {
        this.Refresh();
    }

    protected override void OnDestroy()
    {
        // The null checks let a popup that never got dragon data be destroyed without touching any
        // dragon.
        base.OnDestroy();

        if (m_popupData && m_popupData.dragon)
        {
            m_popupData.dragon.OnRevival -= onRevival;
            m_popupData.dragon.OnDeath -= onDeath;
        }
    }

    public override void Refresh()
    {
        // Refresh only refreshes the info UI and does not rebind spirit clicks, toggle cells by
        // SoulMax, or redo team bonuses and depths; RefreshAllLayout adds a full info UI Show
        // first.
        base.Refresh();

        if (m_popupData && m_popupData.dragon)
        {
            if (m_dragonInfoUI)
            {
                m_dragonInfoUI.Refresh();
            }

            if (m_popupData.dragon.UnitData.enchantType != EnchantType.Jimon)
            {
                if (m_dragonStatGraphUI)
                {
                    m_dragonStatGraphUI.Show(m_popupData.dragon, LowDepth + 1);
                }
            }

            updateCaptured();

            // Here ascension depends only on enchant and immortality, with no PvP condition.
            if (m_ascensionButton)
                m_ascensionButton.Enabled = 0 < m_popupData.dragon.enchant && !m_popupData.dragon.Immortality;

            // These two states come from the battle stage's PVP flag instead of the PvP UI status
            // and inventory mode used in SetPopupInfo.
            if (m_dispositonButton)
                m_dispositonButton.Enabled = !Lorneren.BattleStage.Instance.isPVPStage;

            if (m_enchantButton)
                m_enchantButton.Enabled = !(Lorneren.BattleStage.Instance.isPVPStage && DDUser.Instance.isDispositionDragon(m_popupData.dragon));

            if (m_combineButton)
                m_combineButton.Enabled = 4 <= m_popupData.dragon.enchant && !m_popupData.dragon.Immortality;

            if (m_awakenObject)
            {
                m_awakenObject.SetActive(4 <= m_popupData.dragon.enchant && m_popupData.dragon.enchant < 10);
            }

            bool hasEquippedSpirit = false;
            for (int i = 0; i < m_spiritSlotCells.Length; i++)
            {
                // Only slots below SoulMax are redrawn; cells keep the active state set in
                // SetPopupInfo.
                if (m_popupData.dragon.UnitData.SoulMax > i)
                {
                    if (m_popupData.dragon.EquipSpirit.ContainsKey(i))
                    {
                        Spirit spirit = m_popupData.dragon.EquipSpirit[i];
                        m_spiritSlotCells[i].Show(spirit);
                        hasEquippedSpirit = hasEquippedSpirit || !(null == spirit);
                    }
                    else
                    {
                        m_spiritSlotCells[i].Show(null);
                    }
                }
            }

            // Here the arrow depends only on whether any slot holds a spirit.
            if (m_spiritEmptyArrow)
                m_spiritEmptyArrow.SetActive(!hasEquippedSpirit);
        }
    }

    /// <summary>
    /// Calls Show on the info UI, which Refresh alone does not, and then redraws everything else.
    /// </summary>
    public void RefreshAllLayout()
    {
        if (m_popupData && m_popupData.dragon && m_dragonInfoUI)
        {
            m_dragonInfoUI.Show(m_popupData.dragon, LowDepth);
        }

        Refresh();
    }

    void updateCaptured()
    {
        if (m_capturedObject)
        {
            // A CapturedStageID of -1 hides the block; any other ID fills the label with the stage
            // name and the capture year, month and day.
            m_capturedObject.SetActive(-1 != m_popupData.dragon.CapturedStageID);
            // activeSelf is read right after SetActive, so the label is filled only when the stage
            // ID is not -1.
            if (m_capturedObject.activeSelf && m_capturedLabel)
            {
                m_capturedLabel.text = string.Format(LangPack.Get("DragonDetailCaptureDesc"),
                                        StageTable.GetData(m_popupData.dragon.CapturedStageID).name,
                                        m_popupData.dragon.CapturedTime.Year,
                                        m_popupData.dragon.CapturedTime.Month,
                                        m_popupData.dragon.CapturedTime.Day);
            }
        }
    }
    /// <summary>
    /// Reactivates and reinitializes the spine so its single non-looping animation restarts from
    /// the beginning on every call.
    /// </summary>
    public void ShowRevivalEffect()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reserrection", false);
        if (m_revivalEffectSpine)
        {
            m_revivalEffectSpine.gameObject.SetActive(true);
            m_revivalEffectSpine.Initialize(true);
            m_revivalEffectSpine.state.SetAnimation(0, "animation", false);
        }
    }

    /// <summary>
    /// The disposition popup gets only the dragon, not this popup.
    /// </summary>
    public void onClickDispostion()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Debug.Log("onClickDispostion");

        if (m_popupData && m_popupData.dragon)
        {
            DragonDispositionPopupData dragonDispositionPopupData = new DragonDispositionPopupData(m_popupData.dragon);
            ShowPopup(PopupType.DragonDispositionPopup, dragonDispositionPopupData);
        }
    }

    /// <summary>
    /// No null check on m_popupData here, so this relies on SetPopupInfo having received dragon
    /// data.
    /// </summary>
    public void onClickEnchant()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Debug.Log("onClickEnchant");

        DragonEnchantPopupData dragonEnchantPopupData = new DragonEnchantPopupData(m_popupData.dragon, this);
        ShowPopup(PopupType.DragonEnchantPopup, dragonEnchantPopupData);
    }

    public void onClickAscension()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Debug.Log("onClickAscension");

        DragonAscensionPopupData dragonAscensionPopupData = new DragonAscensionPopupData(m_popupData.dragon, this);
        ShowPopup(PopupType.DragonAscensionPopup, dragonAscensionPopupData);
    }

    /// <summary>
    /// Opens the revival popup only for a dragon whose life status is dead; unlike the other
    /// buttons, no sound plays.
    /// </summary>
    public void onClickRevival()
    {
        if (m_popupData && m_popupData.dragon && Unit.LifeStatus.dead == m_popupData.dragon.lifeStatus)
            ShowPopup(PopupType.RevivalPopup, new RevivalPopupData(m_popupData.dragon, this));

    }

    public void onClickCombine()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Debug.Log("onClickCombine");

        if (m_popupData && m_popupData.dragon)
        {
            DragonCombinePopupData dragonCombinePopupData = new DragonCombinePopupData(m_popupData.dragon, this);
            ShowPopup(PopupType.DragonCombinePopup, dragonCombinePopupData);
        }
    }

    /// <summary>
    /// Only the first click has any effect, since isViewAwaken is never reset in this class.
    /// </summary>
    public void onClickAwaken()
    {
        if (!isViewAwaken)
        {
            isViewAwaken = true;

            if (m_dragonInfoUI)
            {
                m_dragonInfoUI.ThumbnailAwaken();
            }
        }
    }
}
