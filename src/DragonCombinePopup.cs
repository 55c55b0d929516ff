/*
 * Combines a dragon with a second copy of the same dragon, chosen in a switch scroll view, at a
 * cost in gold and element items. Refresh rebuilds the candidate list, the element cost and the
 * gold price from the main unit's enchant, and records whether gold is short. A combine click
 * either offers the gold shop or posts both dragon keys to the server. On success, the ready
 * animation's events redraw the material cell and trigger finishEffect, which unlocks input and
 * refreshes this popup and the detail popup.
 */
using UnityEngine;
using System.Collections.Generic;

#region DragonCombinePopupData
public class DragonCombinePopupData : PopupData
{
    public Unit unit;
    /// <summary>
    /// The detail popup whose layout is refreshed after a combine finishes.
    /// </summary>
    public DragonDetailInfoPopup dragonDetailPopup;

    public DragonCombinePopupData(Unit unit, DragonDetailInfoPopup popup)
    {
        this.unit = unit;
        this.dragonDetailPopup = popup;
    }
}
#endregion

#region DragonCombinePopup
public class DragonCombinePopup : PopupUI
{
    public SwitchScrollView m_switchScrollView;
    public DragonCombineCellTypeA m_mainDragonInfoCell;
    public DragonCombineCellTypeA m_materialDragonInfoCell;
    public DragonCombineCellTypeB m_mainFragonInfoCellTypeB;
    public MaterialUI m_elementMaterialUI;

    public dhUIButton m_combineButton;

    public GameObject m_infoObject;

    [Header("Effect")]
    public Spine.Unity.SkeletonAnimation m_readySpine;
    public ParticleSystems m_particleSystems;
    public ParticleSystem m_finishEffectParticle;    

    DragonCombinePopupData m_data;

    /// <summary>
    /// The material dragon picked in the scroll view. It is null until a pick and becomes null
    /// again after a successful combine.
    /// </summary>
    Unit m_selectMaterialUnit;
    /// <summary>
    /// The gold cost per enchant step above 3; see the price in Refresh.
    /// </summary>
    public static int DEFAULT_PRICE = 1000;

    bool m_lackGold = false;
    /// <summary>
    /// Blocks a second combine while a request or its effect is still running. It works together
    /// with the scroll view's Enabled flag.
    /// </summary>
    bool validCombine = true;
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        DragonCombinePopupData data = popupData as DragonCombinePopupData;
        m_data = data;
        if (data && data.unit)
        {
            if (m_mainDragonInfoCell)
            {
                m_mainDragonInfoCell.Set(data.unit, LowDepth + 2);
            }

            if (m_switchScrollView)
            {
                // A pick in the scroll view only records the unit and redraws the material cell.
                // The combine itself waits for the button.
                m_switchScrollView.OnSelectUnit = delegate (Unit unit)
                {
                    Debug.Log("OnSelectUnit");
                    m_selectMaterialUnit = unit;
                    UpdateMaterialCell();
                };
                m_switchScrollView.SetDepth(LowDepth + 2);
            }

            if (m_particleSystems)
            {
                m_particleSystems.SetOrder(LowDepth + 3);
            }
        }

        if(m_readySpine)
        {
            Util.SetSpineDepth(m_readySpine, LowDepth + 2);
        }
        Refresh();
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();

        bool enoughMaterial = false;
        // Reset on every refresh, so it stays false when there is no unit or no combine button.
        m_lackGold = false;

        if (m_data && m_data.unit)
        {
            List<InventoryData> datas = DDUser.Instance.GetInventoryDatas(InventoryObject.Type.Dragon, m_data.unit.Data.id);
            List<Unit> units = new List<Unit>();
            for (int i = 0; i < datas.Count; ++i)
            {
                // Candidates are other dragons with the same type id and enchant 4 or higher. The
                // main unit itself is excluded by reference.
                if (datas[i].Unit != m_data.unit && 4 <= datas[i].Unit.enchant)
                {
                    units.Add(datas[i].Unit);
                }
            }

            if (m_switchScrollView)
            {
                m_switchScrollView.Set(units, m_data.unit);
            }

            if (m_mainFragonInfoCellTypeB)
            {
                m_mainFragonInfoCellTypeB.Set(m_data.unit, null, LowDepth + 2);
            }

            if(m_elementMaterialUI)
            {
                ItemData elementItemData = ItemTable.GetData(ItemType.Element, m_data.unit.Elemental);
                if(elementItemData)
                {
                    int materialCount = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, elementItemData.id);
                    // The element cost is (enchant − 3) × grade. For example, enchant 5 on a grade
                    // 3 dragon needs 6 element items.
                    int consumCount = (m_data.unit.enchant - 3) * m_data.unit.UnitData.grade;
                    m_elementMaterialUI.Show(elementItemData, materialCount, consumCount);

                    if(consumCount <= materialCount)
                    {
                        enoughMaterial = true;
                    }
                }
            }

            if(m_combineButton)
            {
                // The price is 1000 per enchant step above 3, so enchant 5 costs 2000. Gold equal
                // to the price counts as enough.
                int price = DEFAULT_PRICE * (m_data.unit.enchant - 3);
                m_lackGold = Wealth.Instance.Gold < price;
                m_combineButton.SetValue(price.ToString());
                m_combineButton.ValueEnabled = !m_lackGold;
            }
        }
        UpdateMaterialCell();
    }

    public void UpdateMaterialCell()
    {
        if(m_materialDragonInfoCell)
        {
            // Passes the current selection, which may be null before any pick or after a
            // successful combine.
            m_materialDragonInfoCell.Set(m_selectMaterialUnit, LowDepth + 2);
        }
    }

    public void ShowEffect()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "fusion_ready", false);
        if (m_readySpine)
        {
            m_readySpine.Initialize(true);
            m_readySpine.state.SetAnimation(0, "animation", false);

            // Spine events are matched by their string form. "event" redraws the material cell
            // from the cleared selection. "result" plays the success sound and particle and
            // schedules finishEffect one second later.
            m_readySpine.state.Event += new Spine.AnimationState.TrackEntryEventDelegate(delegate(Spine.TrackEntry trackEntry, Spine.Event e)
            {
                if(e.ToString().Equals("event"))
                {
                    UpdateMaterialCell();
                }
                else if(e.ToString().Equals("result"))
                {
                    SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success", false);
                    if (m_finishEffectParticle)
                    {
                        m_finishEffectParticle.gameObject.SetActive(true);
                        m_finishEffectParticle.Play();
                    }
                    Invoke("finishEffect", 1.0f);
                }
            });
        }
    }

    /// <summary>
    /// Called by name through Invoke. It ends the combine lock, re-enables the scroll view, and
    /// refreshes both popups with the new data.
    /// </summary>
    public void finishEffect()
    {
        validCombine = true;
        if (m_switchScrollView)
        {
            m_switchScrollView.Enabled = true;
        }
        Refresh();
        if (m_data && m_data.dragonDetailPopup)
        {
            m_data.dragonDetailPopup.RefreshAllLayout();
        }
    }

    public void onClickCombine()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        // Short gold is checked before anything else, so the shop prompt appears even with no
        // material picked.
        if (m_lackGold)
        {
            SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);
            CommonConfirmPopupData popupData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackGoldDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
            PopupUI.ShowPopup(PopupType.CommonConfirmPopup, popupData, delegate ()
            {
                ShopPopupData data = new ShopPopupData(ShopPopup.ShopTabMenu.Gold);
                // The callback handed to the shop calls Refresh, so the price state is recomputed
                // with the new gold.
                DDUser.ShowShopPopup(data, null, delegate ()
                {
                    Refresh();
                });
            }, null);
        }
        else
        {
            // Needs a picked material and no combine in progress; otherwise the click only plays
            // the button sound.
            if (m_data && m_data.unit && m_selectMaterialUnit && validCombine)
            {
                validCombine = false;
                if (m_switchScrollView)
                {
                    m_switchScrollView.Enabled = false;
                }
                DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_COMBINE, new Dictionary<string, object>
                {
                    {"hasDragonId1", m_data.unit.Key},
                    {"hasDragonId2", m_selectMaterialUnit.Key}
                }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
                {
                    Debug.Log(string.Format("onClickCombine {0}", data.GetInt("success")));
                    if (data.GetInt("success") == 1)
                    {
                        // Clearing the selection before ShowEffect lets the animation's "event"
                        // redraw the material cell without it.
                        m_selectMaterialUnit = null;
                        ShowEffect();
                    }
                    else
                    {
                        // On failure, the lock and the scroll view are released at once, because
                        // no effect will run finishEffect.
                        validCombine = true;
                        if (m_switchScrollView)
                        {
                            m_switchScrollView.Enabled = true;
                        }
                    }
                }, true);
            }
        }
    }

    public void onClickInfo()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        if (m_infoObject)
        {
            m_infoObject.SetActive(!m_infoObject.activeSelf);
        }
    }
}
#endregion
