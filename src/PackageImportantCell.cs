/*
 * Shows a package reward as a dragon. It looks up the reward ID in DragonTable and fills a front
 * skeleton, a grade aura, an enchant label and a name label. Nothing is shown for a null package
 * or an unknown unit, and each part is skipped when its field is unassigned.
 */
using UnityEngine;

public class PackageImportantCell : RHMonoBehaviour {

    public Spine.Unity.SkeletonAnimation m_spine;
    public Spine.Unity.SkeletonAnimation m_auraSpine;

    public UILabel m_enchantLable;
    public UILabel m_nameLabel;

    public void Show(PackageData data, int depth) {
        if(data) {
            UnitData unitData = DragonTable.GetData(data.RewardID);
            if(unitData) {
                if(m_spine) {
                    // The unit skeleton gets depth + 1 and the aura gets depth, so the two never
                    // share a depth.
                    Util.SetSpineDepth(m_spine, depth +1);
                    m_spine.skeletonDataAsset = unitData.GetSpineData_Front();
                    if (m_spine.skeletonDataAsset) {
                        m_spine.initialSkinName = unitData.GetSkinName_Front();
                        m_spine.Initialize(true);
                        m_spine.state.SetAnimation(0, "idle", true);
                    }
                }
                if (m_auraSpine) {
                    Util.SetSpineDepth(m_auraSpine, depth);
                    m_auraSpine.gameObject.SetActive(1 < unitData.grade);
                    // Grade 1 shows no aura. Grade 3 plays the name at index 2 of
                    // AURA_SPINE_ANIMATION_NAMES.
                    if (1 < unitData.grade) {
                        m_auraSpine.Initialize(true);
                        m_auraSpine.state.SetAnimation(0, Config.AURA_SPINE_ANIMATION_NAMES[unitData.grade -1], true);
                    }
                }
                if (m_enchantLable) {
                    m_enchantLable.text = string.Format("+{0}", data.Enchant);
                }
                if(m_nameLabel) {
                    m_nameLabel.text = unitData.name;
                }
            }
        }
    }
}
