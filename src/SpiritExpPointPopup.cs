/*
 * Lets the player pick owned spirits to sacrifice as experience for a target spirit. It shows the
 * experience they give and their egg piece and divine stone costs. refreshData fills the owned
 * list with every inventory spirit except the target. The owned and selected lists keep each other
 * in step through OnSelect and OnUnselect, and each change recomputes totals and m_lackType in
 * updateGainPointLabel. onClickExp posts the chosen keys when valid holds and nothing is lacking;
 * on success the ready and result effects play, and completion clears both selections and rebuilds
 * the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Data passed in: the spirit that receives the experience.
/// </summary>
public class SpiritExpPointPopupData : PopupData
{
    public Spirit spirit;

    public SpiritExpPointPopupData(Spirit sp)
    {
        spirit = sp;
    }
}

public class SpiritExpPointPopup : PopupUI
{
    public PossessionSpiritUI m_possessionSpiritUI = null;
    public SelectedSpiritsUI m_selectSpiritsUI = null;

    public UILabel m_currentPointLabel = null;
    public UILabel m_gainPointLabel = null;
    public UILabel m_eggValueLabel = null;
    public UILabel m_divineStoneValueLabel = null;

    public dhUIButton m_decompositionButton = null;
    public SpiritInfoUI m_targetSpiritInfoUI = null;

    [Header("Current Point")]
    public dzLabelRolling m_currentPointLabelRolling = null;
    public TweenScale m_currentPointTweenScale = null;
    [Header("Effect")]
    public Spine.Unity.SkeletonAnimation m_readyEffect;
    public Spine.Unity.SkeletonAnimation m_resultEffect;
    [Header("Info")]
    public GameObject m_infoObject = null;
    public UIPanel m_frontPanel;

    private SpiritExpPointPopupData m_popupData = null;
    /// <summary>
    /// Reset to true by every Refresh and cleared just before a request, so repeated taps during a
    /// request send nothing.
    /// </summary>
    private bool valid = true;
    /// <summary>
    /// The last resource updateGainPointLabel found short, or None; onClickExp won't post while it
    /// is set.
    /// </summary>
    LackType m_lackType = LackType.None;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        SpiritExpPointPopupData data = popupData as SpiritExpPointPopupData;
        m_popupData = data;
        if (data != null && m_targetSpiritInfoUI)
        {
            m_targetSpiritInfoUI.SetDepth(LowDepth + 1);
            m_targetSpiritInfoUI.Show(data.spirit);
        }
        Util.SetSpineDepth(m_readyEffect, LowDepth + 5);
        Util.SetSpineDepth(m_resultEffect, LowDepth + 5);
        if (m_frontPanel)
        {
            // The front panel sits one step above the effects at LowDepth + 5, so it draws over
            // them.
            m_frontPanel.sortingOrder = LowDepth + 6;
            m_frontPanel.depth = LowDepth + 6;
        }

        if (m_possessionSpiritUI && m_selectSpiritsUI)
        {
            m_possessionSpiritUI.OnSelect = (spiritCell) =>
            {
                // Equipped spirits can't be chosen, and null cells are ignored.
                if (spiritCell && !spiritCell.isEquip)
                {
                    InventoryData data_ = spiritCell.Data;
                    // Tapping an already chosen entry removes it from both lists. Otherwise the
                    // owned list marks it only when the selected-spirits UI accepts it.
                    if (m_possessionSpiritUI.SelectDatas.Contains(data_))
                    {
                        m_possessionSpiritUI.Unselect(data_);
                        m_selectSpiritsUI.UnSelect(data_, true);
                    }
                    else if (m_selectSpiritsUI.Add(data_))
                    {
                        m_possessionSpiritUI.Add(data_);
                    }
                    updateGainPointLabel();
                }
            };
            // Removing an entry from the selected-spirits UI releases the same entry in the owned
            // list so both stay in step.
            m_selectSpiritsUI.OnUnselect = (inventoryData) =>
            {
                m_possessionSpiritUI.Unselect(inventoryData);
                updateGainPointLabel();
            };
        }
        if (m_currentPointLabelRolling)
        {
            // When the rolling number finishes, the scale tween that Refresh played forward plays
            // back.
            m_currentPointLabelRolling.finishedCallback = () =>
            {
                if (m_currentPointTweenScale)
                {
                    m_currentPointTweenScale.PlayReverse();
                }
            };
            if (m_popupData && m_popupData.spirit)
            {
                // The label starts at 0 and rolls up to the current experience.
                m_currentPointLabelRolling.InitValue(0, m_popupData.spirit.ExpPoint);
            }
        }

        // init true skips the owned list's Refresh here, because Refresh on the next line runs it.
        refreshData(true);
        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();
        valid = true;
        if (m_popupData && m_popupData.spirit)
        {
            if (m_currentPointLabelRolling)
            {
                // Rolls the label to the latest experience. The tween scales it up, and it shrinks
                // back when rolling ends.
                m_currentPointLabelRolling.MoveToTime(0, m_popupData.spirit.ExpPoint);
            }
            if (m_currentPointTweenScale)
            {
                m_currentPointTweenScale.PlayForward();
            }
        }
        if (m_possessionSpiritUI)
        {
            m_possessionSpiritUI.Refresh();
        }
        updateGainPointLabel();
    }

    private void refreshData(bool init = false)
    {
        if (m_popupData != null && m_popupData.spirit != null)
        {
            List<InventoryData> spirit_datas = new List<InventoryData>();
            // Every inventory entry holding a spirit goes in except the target itself, matched by
            // Key.
            foreach (KeyValuePair<int, InventoryData> pair in DDUser.Instance.InventoryDatas)
            {
                if (pair.Value.Spirit != null && pair.Value.Spirit.Key != m_popupData.spirit.Key)
                {
                    spirit_datas.Add(pair.Value);
                }
            }
            if (m_possessionSpiritUI)
            {
                m_possessionSpiritUI.Init(spirit_datas);
                if (init == false)
                {
                    m_possessionSpiritUI.Refresh();
                }
            }
        }
    }

    private void updateGainPointLabel()
    {
        // Totals are rebuilt from the whole current selection on each call, not adjusted step by
        // step.
        int point = 0;
        int eggValue = 0;
        int divineStoneValue = 0;
        for (int i = 0; i < m_possessionSpiritUI.SelectDatas.Count; i++)
        {
            if (m_possessionSpiritUI.SelectDatas[i].Spirit)
            {
                point += m_possessionSpiritUI.SelectDatas[i].Spirit.GiveableExpPoint;
                // Costs come from the Point row for each selected spirit's own grade and are
                // summed. For example, two grade 2 spirits whose row asks 5 egg pieces total 10.
                SpiritMaterialData smd = SpiritMaterialTable.GetData(SpiritMaterialData.Type.Point, m_possessionSpiritUI.SelectDatas[i].Spirit.SpiritData.grade);
                if (smd)
                {
                    eggValue += smd.GetValue(MessageTakeType.item, Config.ITEM_ID_EGG_PIECE);
                    divineStoneValue += smd.GetValue(MessageTakeType.item, Config.ITEM_ID_DIVINE_STONE);
                }
            }
        }
        if (m_gainPointLabel)
        {
            m_gainPointLabel.text = string.Format(LangPack.Get("GiveableExpPoint"), point);
        }
        // Reset before the checks. When both resources are short, the divine stone check runs last
        // and its type wins. Each check runs only when its label is assigned.
        m_lackType = LackType.None;
        // 계란 조각 수치
        if (m_eggValueLabel)
        {
            int user_count = DDUser.Instance.GetInventoryItemCount(ItemType.EggPiece);
            // Owned/required, with the first colour tag when more is required than owned.
            m_eggValueLabel.text = string.Format(eggValue > user_count ? ("([E33131]{0}[-]/{1})") : ("([21ff31]{0}[-]/{1})"), user_count, eggValue);
            if (eggValue > user_count)
            {
                m_lackType = LackType.EggPiece;
            }
        }
        // 신의 돌 수치
        if (m_divineStoneValueLabel)
        {
            int user_count = DDUser.Instance.GetInventoryItemCount(ItemType.DivineStone);
            m_divineStoneValueLabel.text = string.Format(divineStoneValue > user_count ? ("([E33131]{0}[-]/{1})") : ("([21ff31]{0}[-]/{1})"), user_count, divineStoneValue);
            if (divineStoneValue > user_count)
            {
                m_lackType = LackType.DivineStone;
            }
        }
    }

    private void showReadyEffect()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "spirit_ready", false);
        if (m_readyEffect)
        {
            m_readyEffect.gameObject.SetActive(true);
            m_readyEffect.Initialize(true);
            m_readyEffect.state.Event += (trackEntry, e) =>
            {
                showResultEffect();
            };
            m_readyEffect.state.SetAnimation(0, "animation", false);
        }
    }

    private void showResultEffect()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "attack_magic", false);
        if (m_resultEffect)
        {
            m_resultEffect.gameObject.SetActive(true);
            m_resultEffect.Initialize(true);
            m_resultEffect.state.Complete += (trackEntry) =>
            {
                // Both selections are cleared and the owned list is rebuilt, so spent spirits drop
                // out. Refresh then sets valid again.
                if (m_selectSpiritsUI) m_selectSpiritsUI.Clear();
                if (m_possessionSpiritUI) m_possessionSpiritUI.Clear();

                refreshData(true);
                Refresh();
            };
            m_resultEffect.state.SetAnimation(0, "animation", false);
        }
    }

    public void onClickExp()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (valid && m_popupData && m_popupData.spirit && m_possessionSpiritUI)
        {
            List<int> keys = new List<int>();
            for (int i = 0; i < m_possessionSpiritUI.SelectDatas.Count; i++)
            {
                // Keys are collected from the selected entries in order; an empty selection sends
                // nothing.
                keys.Add(m_possessionSpiritUI.SelectDatas[i].Spirit.Key);
            }
            
            if (0 < keys.Count)
            {
                if (m_lackType != LackType.None)
                {
                    // The message names the short resource through its localised type name.
                    CommonMessagePopupData data = new CommonMessagePopupData(string.Format(LangPack.Get("LackDesc"), LangPack.Get(m_lackType.ToString())));
                    PopupUI.ShowPopup(PopupType.CommonMessagePopup, data, null, null);
                }
                else
                {
                    valid = false;
                    // valid stays false until Refresh runs; on success that happens when the
                    // result animation completes.
                    DDUser.Instance.SynchronizationPost(Config.URL_SOUL_SACRIFICE, new Dictionary<string, object>() { { "type", 1 }, { "mainSoulId", m_popupData.spirit.Key }, { "materialSoulIds", keys } }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                    {
                        if (data.GetInt("success") == 1)
                        {
                            // 결과 가져왔을 때 액션
                            JSONObject result = data.GetJSONObject("result");
                            if (result != null)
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
            // Each tap toggles the info panel.
            m_infoObject.SetActive(!m_infoObject.activeSelf);
        }
    }
}
