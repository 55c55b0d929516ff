/*
 * Shows the cost of evolving a spirit and lets the player pick a second spirit from a scrolling
 * list to use as material. SetPopupInfo wires the scroll view callbacks and then calls Refresh.
 * Refresh compares egg pieces, divine stones and gold against the evolution row for the next
 * grade, records the outcome in m_valid and reloads the candidate list. onClick posts the evolve
 * request only when gold suffices and m_valid holds. On success the ready effect's event starts
 * the result effect, and its completion refreshes the caller's popup and hides this one;
 * m_selectSpirit is shared by the scroll callbacks, the target info panel and the request.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpiritEvolvePopup : PopupUI
{
    public SpiritInfoUI m_mainSpiritInfoUI = null;
    public SpiritInfoUI m_targetSpiritInfoUI = null;

    public UILabel m_eggValueLabel = null;
    public UILabel m_stoneValueLabel = null;
    public dhUIButton m_button = null;
    public SwitchScrollSpiritCell m_targetInfoCell;
    public GenericSwitchScrollView m_switchScrollView = null;
    [Header("Effect")]
    public Spine.Unity.SkeletonAnimation m_readyEffect = null;
    public Spine.Unity.SkeletonAnimation m_resultEffect = null;

    private bool m_validTouch = true;
    /// <summary>
    /// Set by Refresh to true only when a spirit is shown and no displayed cost is short. onClick
    /// clears it before posting, so taps send nothing more until Refresh runs again.
    /// </summary>
    private bool m_valid = false;
    /// <summary>
    /// Material spirit chosen in the scroll view. It is highlighted in cells, sent as
    /// materialSoulId, and cleared as soon as any response arrives.
    /// </summary>
    Spirit m_selectSpirit = null;
    SpiritEvolvePopupData m_popupData = null;
    /// <summary>
    /// Candidate material entries from GetEvolveSpirits; scroll view indices map straight into this
    /// list.
    /// </summary>
    List<InventoryData> m_datas = null;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        SpiritEvolvePopupData data = popupData as SpiritEvolvePopupData;
        m_popupData = data;
        if (data != null && m_mainSpiritInfoUI)
        {
            m_mainSpiritInfoUI.Show(data.spirit);
        }
        if( m_mainSpiritInfoUI)
        {
            m_mainSpiritInfoUI.SetDepth(LowDepth + 1);
        }
        if(m_targetSpiritInfoUI)
        {
            m_targetSpiritInfoUI.SetDepth(LowDepth + 1);
        }
        // Effects sit four steps above the info panels so they draw over them.
        Util.SetSpineDepth(m_readyEffect, LowDepth + 5);
        Util.SetSpineDepth(m_resultEffect, LowDepth + 5);
        
        if (m_switchScrollView)
        {
            // These callbacks are assigned before Refresh, whose updateDatas call sizes the scroll
            // view from m_datas.
            m_switchScrollView.OnShow = (cell, index) =>
            {
                SwitchScrollSpiritCell select_sc = cell as SwitchScrollSpiritCell;
                // An index at or past the end of m_datas shows an empty cell rather than throwing.
                Spirit sp = m_datas.Count > index ? m_datas[index].Spirit : null;
                if (select_sc)
                {
                    // A cell is marked selected when its spirit is the same reference as
                    // m_selectSpirit.
                    select_sc.Show(sp, m_selectSpirit == sp);
                }
            };
            m_switchScrollView.OnSelect = (index) =>
            {
                m_selectSpirit = m_datas[index].Spirit;
                if (m_targetSpiritInfoUI)
                {
                    m_targetSpiritInfoUI.Show( m_selectSpirit );
                }
            };
        }

        Refresh();

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();
        Spirit sp = m_popupData ? m_popupData.spirit : null;
        if (sp)
        {
            // Starts out valid, and any unmet cost below clears it.
            m_valid = true;
            if (m_targetInfoCell)
            {
                m_targetInfoCell.Show(sp, false);
            }
            // Costs come from the evolution row for the grade after the current one: a grade 3
            // spirit reads the row for grade 4. With no row, nothing is checked and m_valid stays
            // true.
            SpiritMaterialData smd = SpiritMaterialTable.GetData( SpiritMaterialData.Type.Evolution, sp.SpiritData.grade + 1);
            if (smd)
            {
                // 계란 조각 수치
                if (m_eggValueLabel)
                {
                    int user_count = DDUser.Instance.GetInventoryItemCount(ItemType.EggPiece);
                    int value = (smd.GetValue(MessageTakeType.item, Config.ITEM_ID_EGG_PIECE));
                    // Shown as owned/required. The first colour tag is used when the requirement
                    // exceeds what is owned, the second otherwise.
                    m_eggValueLabel.text = string.Format(value > user_count ? ("([E33131]{0}[-]/{1})"):("([21ff31]{0}[-]/{1})"), user_count, value);
                    if(value > user_count)
                    {
                        m_valid = false;
                    }
                }
                // 신의 돌 수치
                if (m_stoneValueLabel)
                {
                    int user_count = DDUser.Instance.GetInventoryItemCount(ItemType.DivineStone);
                    int value = (smd.GetValue(MessageTakeType.item, Config.ITEM_ID_DIVINE_STONE));
                    m_stoneValueLabel.text = string.Format(value > user_count ? ("([E33131]{0}[-]/{1})") : ("([21ff31]{0}[-]/{1})"), user_count, value);
                    if (value > user_count)
                    {
                        m_valid = false;
                    }
                }
                // 유저 골드 비용
                if (m_button)
                {
                    // Gold cost is read with id 0 under the gold take type. The button shows it
                    // and enables its value only when current gold reaches it.
                    int value = (smd.GetValue(MessageTakeType.gold, 0));
                    m_button.EnabledColor = true;
                    m_button.ValueEnabled = (Wealth.Instance.Gold >= value);
                    m_button.SetValue(string.Format("{0}", value));
                    if(Wealth.Instance.Gold < value)
                    {
                        m_valid = false;
                    }
                }
            }  
        }

        // Runs even without a spirit, but updateDatas then leaves the list and scroll view
        // unchanged.
        updateDatas();
    }

    private void updateDatas()
    {
        // 현재 정령
        Spirit sp = m_popupData ? m_popupData.spirit : null;
        if (sp)
        {
            // 진화재료리스트
            m_datas = DDUser.Instance.GetEvolveSpirits(sp);
            // Candidates are reloaded on every Refresh, so the list follows the inventory, for
            // example after a shop visit.
            if (m_switchScrollView)
            {
                // The scroll view is sized to the candidate count, and its OnShow callback reads
                // entries by index.
                m_switchScrollView.Set(m_datas.Count);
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
            // The ready animation's event hands over to the result effect.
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
            // Completing the result animation ends the flow through finishEffect.
            m_resultEffect.state.Complete += (trackEntry) =>
            {
                finishEffect();
            };
            m_resultEffect.state.SetAnimation(0, "animation", false);
        }
    }

    public void finishEffect()
    {
        // The popup named in the data, when given, is refreshed before this popup closes.
        if(m_popupData && m_popupData.popup)
        {
            m_popupData.popup.Refresh();
        }
        HideUI();
    }

    public void onClick()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        Spirit main = m_popupData ? m_popupData.spirit : null;
        // Requires a chosen material spirit; the request itself also needs the validity computed by Refresh.
        if ( main && m_selectSpirit )
        {
            SpiritMaterialData smd = SpiritMaterialTable.GetData(SpiritMaterialData.Type.Evolution, main.SpiritData.grade + 1);
            if (smd)
            {
                // 골드 부족
                if(Wealth.Instance.Gold < smd.GetValue(MessageTakeType.gold, 0))
                {
                    // Gold is re-checked against the same row Refresh used. A shortfall offers the
                    // gold shop, and closing the shop reruns Refresh to update costs and m_valid.
                    SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString());
                    CommonConfirmPopupData popup_data = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackGoldDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
                    PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popup_data, () =>
                    {
                        ShopPopupData shopData = new ShopPopupData( ShopPopup.ShopTabMenu.Gold);
                        DDUser.ShowShopPopup(shopData, null, () =>
                        {
                            Refresh();
                        });
                    }, null);
                }
                else if (m_valid)
                {
                    // Cleared before posting so a second tap during the request sends nothing;
                    // only Refresh sets it again.
                    m_valid = false;
                    DDUser.Instance.SynchronizationPost(Config.URL_SOUL_EVOLVE, new Dictionary<string, object>() { { "mainSoulId", main.Key }, { "materialSoulId", m_selectSpirit.Key } }, (DDWWW.HttpStatus httpStatus, JSONObject data) =>
                    {
                        // The choice is dropped on any response, whether it succeeded or not.
                        m_selectSpirit = null;
                        if (data.GetInt("success") == 1)
                        {
                            // 결과 가져왔을 때 액션
                            JSONObject result = data.GetJSONObject("result");
                            // Success only starts the effect chain; refreshing and closing happen
                            // once the result animation completes.
                            showReadyEffect();
                        }
                    }, true);
                }
            }
        }
    }
}
