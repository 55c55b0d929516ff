/*
 * Shows a crafting recipe that produces a dragon, with the dragon drawn darkened, the recipe's
 * materials with their owned counts, and the gold price. Refresh sets each material slot, the grid
 * layout and the button state from the recipe, the current inventory and gold. A produce click
 * works only in server mode and either offers the gold shop or posts the recipe id. The response's
 * makeSuccess flag decides whether the success particles play. In both cases, EndEffect runs 1.2
 * seconds later to refresh, restore the dragon's normal color and unlock the button.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region DragonCraftPopupData
public class DragonCraftPopupData : PopupData
{
    public Item item;

    public DragonCraftPopupData(Item item)
    {
        this.item = item;
    }
}
#endregion

#region DragonCraftPopup
public class DragonCraftPopup : PopupUI
{
    public MaterialUI[] m_materialUIs;
    public UIGrid m_grid;

    public Spine.Unity.SkeletonAnimation m_spine;
    public UILabel m_dragonEnchantLabel;
    public UILabel m_dragonNameLabel;

    public dhUIButton m_uiButton;

    public BoxCollider2D m_enchantButtonCollider;

    [Header("Particle")]
    public ParticleSystems m_particleSystems;
    public GameObject m_particleObject;
    public ParticleSystem m_particle;

    DragonCraftPopupData m_popupData;

    RecipeData m_recipeData;

    bool lackMaterial = false;

    bool validProduce = true;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, Action okAction = null, Action cancelAction = null, object param = null)
    {
        DragonCraftPopupData data = popupData as DragonCraftPopupData;

        m_popupData = data;
        if (data)
        {
            // The recipe is found through the item's recipe id. Only recipes that produce a dragon
            // set up the spine and the name.
            RecipeData recipeData = RecipeTable.GetData(data.item.ItemData.RecipeID);
            m_recipeData = recipeData;
            if (recipeData && recipeData.takeType == MessageTakeType.dragon)
            {
                DragonData dragonData = DragonTable.GetData(recipeData.takeId);
                if (dragonData)
                {
                    if (m_spine)
                    {
                        var meshRenderer = m_spine.GetComponent<MeshRenderer>();
                        if (meshRenderer)
                        {
                            meshRenderer.sortingOrder = LowDepth + 2;
                        }                        
                        // Loads the front-view spine data and skin at index 0. The skeleton
                        // restarts and loops idle only when that data exists.
                        m_spine.skeletonDataAsset = dragonData.GetSpineData_Front(0);
                        if (m_spine.skeletonDataAsset)
                        {
                            m_spine.initialSkinName = dragonData.GetSkinName_Front(0);
                            m_spine.Initialize(true);
                            m_spine.state.SetAnimation(0, "idle", true);
                        }
                    }

                    if(m_spine)
                    {
                        // Tints the dragon dark grey until a produce attempt finishes; EndEffect
                        // sets it back to white.
                        m_spine.skeleton.SetColor(new Color(0.33f, 0.33f, 0.33f));
                    }
                    
                    if (m_dragonNameLabel)
                    {
                        m_dragonNameLabel.text = dragonData.name;    
                    }
                }
            }            
            
            // Refresh runs only with valid data; the base setup runs either way.
            Refresh();
        }

        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public override void Refresh()
    {
        base.Refresh();
        if (m_recipeData)
        {            
            lackMaterial = false;
            for (int i = 0; i < m_materialUIs.Length; ++i)
            {
                // Recipe entry 0 is skipped, so UI slot i shows recipe entry i + 1. With four
                // recipe entries, slots 0 to 2 show entries 1 to 3 and any further slots are
                // hidden.
                int index = i + 1;
                if(index < m_recipeData.materialId.Length)
                {
                    int materialItemID = m_recipeData.materialId[index];
                    int itemCount = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, materialItemID);
                    int needItemCount = m_recipeData.materialNumber[index];
                    m_materialUIs[i].Show(ItemTable.GetData(materialItemID), itemCount, needItemCount);
                    // A single short material marks the whole recipe as lacking.
                    if (itemCount < needItemCount)
                    {
                        lackMaterial = true;
                    }
                }
                else
                {
                    m_materialUIs[i].Hide();
                }                
            }
            
            if(m_grid)
            {
                // The layout follows the recipe's entry count, including entry 0. More than 4
                // entries gives 2 per line, otherwise 3. Exactly 4 entries uses 111-wide cells,
                // otherwise 120.
                m_grid.maxPerLine = 4 < m_recipeData.materialId.Length ? 2 : 3;
                m_grid.cellWidth = m_recipeData.materialId.Length == 4 ? 111 : 120;
                m_grid.Reposition();
            }

            if(m_uiButton)
            {
                m_uiButton.SetValue(string.Format("{0}", m_recipeData.price));
                // Short materials disable the button. Its price text is marked enabled only when
                // gold is strictly above the price.
                m_uiButton.Enabled = !lackMaterial;
                m_uiButton.ValueEnabled = m_recipeData.price < Wealth.Instance.Gold;
            }
        }
    }

    void ShowEffect(bool success)
    {
        if(success)
        {
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "reinforce_success", false);
            if (m_particleSystems)
            {
                m_particleSystems.SetOrder(LowDepth + 3);
            }

            if (m_particleObject)
            {
                m_particleObject.SetActive(true);
            }

            if(m_particle)
            {
                m_particle.Play();
            }
        }

        // Scheduled for success and failure alike, so the lock is released and the tint cleared
        // either way.
        Invoke("EndEffect", 1.2f);
    }

    void EndEffect()
    {
        Refresh();

        if (m_spine)
        {
            m_spine.skeleton.SetColor(Color.white);
        }
        validProduce = true;
    }

    public void onClickProduce()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        // Offline mode does nothing here. A running request or effect also blocks the click.
        if (validProduce && m_popupData && Config.isServer)
        {
            // Only gold below the price opens the shop prompt; gold equal to the price proceeds.
            if (m_recipeData.price > Wealth.Instance.Gold)
            {
                SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_fail.ToString(), false);
                CommonConfirmPopupData commonconfirmData = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackGoldDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
                PopupUI.ShowPopup(PopupType.CommonConfirmPopup, commonconfirmData, delegate ()
                {
                    ShopPopupData data = new ShopPopupData(ShopPopup.ShopTabMenu.Gold);
                    DDUser.ShowShopPopup(data, null, delegate ()
                    {
                        Refresh();
                    });
                }, null);
            }
            else
            {
                // Locks further produce clicks until EndEffect runs.
                validProduce = false;
                DDUser.Instance.SynchronizationPost(Config.URL_USE_MAKE, new Dictionary<string, object>
                {
                    { "recipeId", m_popupData.item.ItemData.RecipeID}
                }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
                {
                    if (data.GetInt("success") == 1)
                    {
                        JSONObject obj = data.GetJSONObject("result");
                        if (obj != null)
                        {
                            // makeSuccess decides whether the success effect plays. ShowEffect
                            // schedules EndEffect in both cases.
                            ShowEffect(obj.GetBoolean("makeSuccess"));
                        }
                    }
                }, true);
            }
        }

    }
}
#endregion
