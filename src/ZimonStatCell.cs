/*
 * Shows one upgradable stat of a unit in the UI, with dragonStatus choosing the stat. Show(Unit)
 * stores the unit, and Refresh reads that stat's level from it. Show(int) then fills the value
 * label, the progress bar, the upgrade and max toggles, and the material count needed for the next
 * level. It reads m_unit's spirit stat, so a unit must be set first. onClickPlus checks the
 * enchant and material requirements and opens a popup when either is lacking; otherwise it posts
 * an upgrade request whose success plays the effect and refreshes.
 */
using UnityEngine;
using System;

public class ZimonStatCell : MonoBehaviour
{
    public UIProgressBar m_progressBar;
    public UILabel m_valueLabel;

    public UILabel m_materialValueLabel;
    public AlignTools m_materialAlignTools;
    public UISprite m_materialIconSprite;

    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public UnityEngine.GameObject m_buttonObject;
    public UnityEngine.GameObject m_maxObject;

    public System.Action OnUpgrade;

    /// <summary>
    /// Picks the stat shown, the material row loaded and the stat name posted on upgrade.
    /// </summary>
    public DragonStatus dragonStatus = DragonStatus.None;
    /// <summary>
    /// Loaded only while null, so a later change to dragonStatus doesn't reload it.
    /// </summary>
    private ZimonUpgradeMaterialData m_zumData;
    private Unit m_unit;

    public void SetDepth(int depth)
    {
        Util.SetSpineDepth(m_effectSpine, depth);
    }

    public void Show(Unit unit)
    {
        m_unit = unit;

        Refresh();
    }

    public void Refresh()
    {
        Show(GetLevel());
    }

    private int GetLevel()
    {
        // A Unity object tests false when null or destroyed; statuses not matched below, including
        // None, also yield 0.
        if (m_unit)
        {
            if (dragonStatus == DragonStatus.FixedDamage)
            {
                return m_unit.FixedDamageLevel;
            }
            else if (dragonStatus == DragonStatus.Accuracy)
            {
                return m_unit.AccuracyLevel;
            }
            if (dragonStatus == DragonStatus.Evasion)
            {
                return m_unit.EvasionLevel;
            }
            if (dragonStatus == DragonStatus.SkillActicationChance)
            {
                return m_unit.SkillActicationChanceLevel;
            }
            if (dragonStatus == DragonStatus.AttackSpeed)
            {
                return m_unit.AttackSpeedLevel;
            }
            if (dragonStatus == DragonStatus.Critical)
            {
                return m_unit.CriticalLevel;
            }
        }

        return 0;
    }

    public void Show(int level)
    {
        // The number of table entries serves as the max level; any level at or above it counts as
        // max.
        int maxLevel = ZimonUpgradeTable.Datas.Count;

        if (m_zumData == null)
        {
            ZimonUpgradeMaterialData data = ZimonUpgradeMaterialTable.GetData(dragonStatus);
            m_zumData = data;
            if (data != null && m_materialIconSprite)
            {
                m_materialIconSprite.spriteName = data.MaterialIconFileName;

                // Resizes the sprite to the atlas sprite's native size.
                m_materialIconSprite.width = m_materialIconSprite.GetAtlasSprite().width;
                m_materialIconSprite.height = m_materialIconSprite.GetAtlasSprite().height;
            }
        }

        ZimonUpgradeData levelData = ZimonUpgradeTable.GetDataWithLevel(level);

        float spiritValue = m_unit.GetSpiritStat(dragonStatus);

        if (m_valueLabel)
        {
            // With level value 10 and spirit 2.5, both go through UNIT_SPIRIT_EXTRA_STAT_FORMAT;
            // with spirit 0 or less, only "10" is shown. Missing level data shows 0.
            m_valueLabel.text = 0f < spiritValue ? string.Format(Config.UNIT_SPIRIT_EXTRA_STAT_FORMAT, levelData != null ? levelData.Value : 0, (spiritValue)) : string.Format("{0}", levelData != null ? levelData.Value : 0);
        }

        if (m_progressBar)
        {
            // For example, level 3 with 10 entries gives a fill of 0.3.
            m_progressBar.Set(level / (float)ZimonUpgradeTable.Datas.Count, true);
        }

        if (m_buttonObject)
        {
            // The upgrade button and the material display show only below max, and the max marker
            // shows only at or above it.
            m_buttonObject.SetActive(maxLevel > level);
        }

        if (m_maxObject)
        {
            m_maxObject.SetActive(maxLevel <= level);
        }

        if (m_materialAlignTools)
        {
            m_materialAlignTools.cacheGameObject.SetActive(maxLevel > level);
        }

        if (maxLevel > level)
        {
            // The cost shown is the one for the next level, not the current one.
            levelData = ZimonUpgradeTable.GetDataWithLevel(level + 1);
            if (m_zumData != null && levelData != null)
            {
                int myValue = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, m_zumData.MaterialItemID);

                if (m_materialValueLabel)
                {
                    // NGUI color tags make the count red when the owned amount is below the cost
                    // ("3/5") and green otherwise.
                    m_materialValueLabel.text = string.Format(myValue < levelData.MaterialValue ? "[E33131]{0}[-]/{1}" : "[21ff31]{0}[-]/{1}", myValue, levelData.MaterialValue);

                }
            }
        }
    }

    public void ShowEffect()
    {
        SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "event_effect", false);

        if (m_effectSpine)
        {
            m_effectSpine.gameObject.SetActive(true);
            m_effectSpine.Initialize(true);
            // Initialize(true) reinitializes the skeleton so the single "animation" on track 0
            // restarts each time.
            m_effectSpine.state.SetAnimation(0, "animation", false);
        }
    }

    public void onClickPlus()
    {
        Debug.Log("onClickPlus");

        // Upgrades only when a unit is set and Config.isServer is true.
        if (m_unit && Config.isServer)
        {
            // Relies on m_zumData having been loaded by an earlier Show(int).
            int myValue = DDUser.Instance.GetInventoryDataCount(InventoryObject.Type.Item, m_zumData.MaterialItemID);

            ZimonUpgradeData levelData = ZimonUpgradeTable.GetDataWithLevel(GetLevel() + 1);
            if (levelData != null)
            {
                // The enchant requirement is checked before materials, so lacking both shows only
                // the enchant message.
                if (levelData.ValidEnchant > m_unit.enchant)
                {
                    CommonMessagePopupData data = new CommonMessagePopupData(LangPack.Get("LackEnchantLevel"));

                    PopupUI.ShowPopup(PopupType.CommonMessagePopup, data, null, null);
                }
                else if (levelData.MaterialValue > myValue)
                {
                    CommonConfirmPopupData data = new CommonConfirmPopupData(LangPack.Get("Notice"), LangPack.Get("LackItemDesc"), LangPack.Get("GotoShop"), LangPack.Get("Cancel"), CommonConfirmPopup.Type.YesNo);
                    // The confirm callback opens the item shop tab and passes Refresh as its
                    // callback so the material count is redrawn.
                    PopupUI.ShowPopup(PopupType.CommonConfirmPopup, data, delegate
                    {
                        ShopPopupData shopData = new ShopPopupData(ShopPopup.ShopTabMenu.Item);
                        DDUser.ShowShopPopup(shopData, null, delegate { Refresh(); });

                    }, null);
                }
                else
                {
                    string status = dragonStatus.ToString();
                    // Lowercases the first letter, e.g. "FixedDamage" becomes "fixedDamage", and
                    // sends it as the request's stat value.
                    string lowerStatus = status.Substring(0,1).ToLower() + status.Substring(1, status.Length -1);

                    DDUser.Instance.SynchronizationPost(Config.URL_DRAGON_UPGRADE, new System.Collections.Generic.Dictionary<string, object>() { { "hasDragonId", m_unit.Key }, { "stat", lowerStatus } }
                    , delegate (DDWWW.HttpStatus httpStatus, JSONObject data)
                    {
                        // Only success == 1 plays the effect and refreshes, while OnUpgrade runs
                        // for every response.
                        if (data.GetInt("success") == 1)
                        {
                            ShowEffect();

                            Refresh();
                        }

                        if (OnUpgrade != null)
                        {
                            OnUpgrade();
                        }
                    }, true);
                }
            }
        }
    }
}
