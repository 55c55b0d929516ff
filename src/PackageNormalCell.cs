/*
 * Shows one package reward either as a dragon unit or as an icon with a value. Dragon and
 * fixedDragon rewards look up DragonTable and set the name, enchant, skeleton and grade aura.
 * Every other type chooses a sprite name and scale by reward type and prints the reward value. The
 * unit and item objects are toggled by opposite conditions, so only one of them is visible.
 */
using UnityEngine;

public class PackageNormalCell : RHMonoBehaviour {

    [Header("Unit")]
    public GameObject m_unitObject;
    public UILabel m_unitNameLabel;
    public UILabel m_enchantLabel;

    public Spine.Unity.SkeletonAnimation m_spine;
    public Spine.Unity.SkeletonAnimation m_auraSpine;

    [Header("Item")]
    public GameObject m_itemObject;
    public UILabel m_itemValueLabel;
    public UISprite m_itemIconSprite;


    public void Show(PackageData data, int depth) {
        if (m_unitObject) m_unitObject.SetActive(data.Type == MessageTakeType.dragon || data.Type == MessageTakeType.fixedDragon);
        if (m_itemObject) m_itemObject.SetActive(!(data.Type == MessageTakeType.dragon || data.Type == MessageTakeType.fixedDragon));

         if (data.Type == MessageTakeType.dragon || data.Type == MessageTakeType.fixedDragon) {
             UnitData unitData = DragonTable.GetData(data.RewardID);
            if (unitData) {
                if (m_unitNameLabel) {
                     m_unitNameLabel.text = unitData.name;
                }
                if (m_enchantLabel) {
                     m_enchantLabel.text = string.Format("+{0}", data.Enchant);
                }
            }
            // Like the labels above, the spine setup is guarded by the unitData check.
            if (m_spine && unitData != null) {
                // As in PackageImportantCell, the skeleton takes depth + 1 and the aura takes
                // depth.
                Util.SetSpineDepth(m_spine, depth + 1);
                m_spine.skeletonDataAsset = unitData.GetSpineData_Front();
                // A unit without a front skeleton asset gets no skin or idle animation set.
                if (m_spine.skeletonDataAsset) {
                    m_spine.initialSkinName = unitData.GetSkinName_Front();
                    m_spine.Initialize(true);
                    m_spine.state.SetAnimation(0, "idle", true);
                }
            }
            if (m_auraSpine && unitData != null) {
                Util.SetSpineDepth(m_auraSpine, depth);
                m_auraSpine.gameObject.SetActive(1 < unitData.grade);
                // The aura appears only above grade 1. Grade N plays entry N - 1 of
                // AURA_SPINE_ANIMATION_NAMES.
                if (1 < unitData.grade) {
                    m_auraSpine.Initialize(true);
                    m_auraSpine.state.SetAnimation(0, Config.AURA_SPINE_ANIMATION_NAMES[unitData.grade - 1], true);
                }
            }
        }
        else {
            // A type not matched below keeps these defaults: an empty sprite name and unit scale.
            string spriteName = string.Empty;
            Vector3 scale = Vector3.one;
            if(data.Type == MessageTakeType.item) {
                // 아이템
                ItemData itemData = ItemTable.GetData(data.RewardID);
                if(itemData) {
                    spriteName = itemData.IconFileName;
                }
                // DivineStone items keep full scale. Every other item, including an ID missing
                // from ItemTable, is drawn at 0.6, and a missing item also leaves the sprite name
                // empty.
                if (itemData && itemData.itemType == ItemType.DivineStone) {
                    scale = Vector3.one;
                } else {
                    scale = new Vector3(0.6f, 0.6f, 1);
                }
            } else if (data.Type == MessageTakeType.gold) {
                spriteName = "shop_gold";
                scale = new Vector3(0.8f, 0.8f, 1);
            } else if (data.Type == MessageTakeType.diamond) {
                spriteName = "shop_dia_2";
                scale = new Vector3(0.6f, 0.6f, 1);
            } else if (data.Type == MessageTakeType.recipeDragon) {
                spriteName = "shop_scroll";
                scale = new Vector3(0.6f, 0.6f, 1);
            }

            if (m_itemIconSprite) {
                Util.SetUISpriteFileName(m_itemIconSprite, spriteName);
                m_itemIconSprite.cachedTransform.localScale = scale;
            }
            if (m_itemValueLabel) {
                // Printed without digit grouping, so a value of 1500 shows as "1500".
                m_itemValueLabel.text = string.Format("{0}", data.Value);
            }
        }

    }
}
