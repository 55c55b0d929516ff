/*
 * Confirms a dragon's ascension and shows what it yields: a bonus figure computed from the
 * dragon's enchant and grade, and the name of the egg piece item. On confirm it either asks the
 * server to ascend the dragon or, offline, removes the dragon's inventory cell locally. Both paths
 * close the inventory action menu, the detail popup that opened this one, and this popup itself.
 * The server path closes these only when the response reports success.
 */
using System.Collections.Generic;
using UnityEngine;

public class DragonAscensionPopupData : PopupData
{
    public Unit dragon;
    /// <summary>
    /// The detail popup to close along with this one after an ascension.
    /// </summary>
    public PopupUI detailPopup;
    public DragonAscensionPopupData(Unit dragon, PopupUI detailPopup)
    {
        this.dragon = dragon;
        this.detailPopup = detailPopup;
    }
}

public class DragonAscensionPopup : PopupUI
{
    public UILabel m_nameLabel;
    public UILabel m_enchantCountLabel;
    public UIPanel m_enchantScrollInfoPanel;
    public Spine.Unity.SkeletonAnimation m_spine;

    DragonAscensionPopupData m_popupData;
    ItemData m_itemData;
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        DragonAscensionPopupData data = popupData as DragonAscensionPopupData;
        m_popupData = data;

        if (data)
        {
            if(m_enchantCountLabel)
            {
                // The bonus is enchant × grade × 10. For example, enchant 3 on a grade 2 dragon
                // shows "+ 60".
                m_enchantCountLabel.text = string.Format("+ {0}", data.dragon.enchant * data.dragon.UnitData.grade * 10);
            }

            if(m_spine)
            {
                var renderer = m_spine.GetComponent<MeshRenderer>();
                if(renderer)
                {
                    // The spine sits one step above the popup base, and the scroll info panel
                    // below sits two steps above it, so the panel draws over the spine.
                    renderer.sortingOrder = LowDepth + 1;
                }
            }

            List<ItemData> itemDatas = ItemTable.Datas;
            // The loop scans every item without stopping, so the last EggPiece item wins. With no
            // match, m_itemData keeps whatever it held before.
            for (int i = 0; i < itemDatas.Count; ++i)
            {
                if (itemDatas[i].itemType == ItemType.EggPiece)
                {
                    m_itemData = itemDatas[i];
                    if (m_nameLabel)
                    {
                        m_nameLabel.text = itemDatas[i].name;
                    }
                }
            }
        }   

        if(m_enchantScrollInfoPanel)
        {
            m_enchantScrollInfoPanel.depth = LowDepth + 2;
            m_enchantScrollInfoPanel.sortingOrder = LowDepth + 2;
        }
       
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    public void onClickAscension()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString(), false);
        Debug.Log("onClickAscension");
        if (m_popupData && m_popupData.dragon)
        {
            // Server mode sends the dragon's key and waits for the response before changing any
            // UI.
            if (Config.isServer)
            {
                DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_ASCEND, new Dictionary<string, object>
                {
                    {"hasDragonId", m_popupData.dragon.Key }
                }, delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
                {
                    if (data.GetInt("success") == 1)
                    {
                        if(m_itemData)
                        {
                            // Plays the gain effect for the egg piece item found in SetPopupInfo.
                            UI_Singleton<GainEffectManager>.Instance.Show(m_itemData);
                        }                        
                        UI_Singleton<InventoryUI>.Instance.HideActionMenu();
                        if(m_popupData.detailPopup)
                        {
                            m_popupData.detailPopup.HideUI();
                        }
                        HideUI();                       
                    }
                }, true);
            }
            else
            {    
                // Offline path: looks up the dragon's inventory entry and removes its cell
                // directly, with no request.
                InventoryData inventoryData = DDUser.Instance.GetInventoryData(m_popupData.dragon);
                InventoryCell inventoryCell = UI_Singleton<InventoryUI>.Instance.GetInventoryCell(inventoryData);
                if(inventoryCell)
                {
                    inventoryCell.Remove();
                }             
                
                UI_Singleton<InventoryUI>.Instance.HideActionMenu();
                if (m_popupData.detailPopup)
                {
                    m_popupData.detailPopup.HideUI();
                }
                HideUI();
            }
        }
    }
}
