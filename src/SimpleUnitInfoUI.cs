/*
 * Fills a compact dragon card from UnitData, choosing the name, enchant text, spine asset and skin
 * for the given enchant. SetDepth forwards a draw depth to the spine.
 */
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Compact dragon card: name, enchant and the dragon's front spine.
/// </summary>
public class SimpleUnitInfoUI : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_enchantLabel;
    public SkeletonAnimation m_spine;

    public void Set(UnitData data, int enchant)
    {
        if (!data)
        {
            // A null data leaves the previous card unchanged.
            return;
        }
        if (m_nameLabel) m_nameLabel.text = data.name;
        if (m_enchantLabel) m_enchantLabel.text = string.Format("+{0}", enchant);
        if (m_spine)
        {
            m_spine.skeletonDataAsset = data.GetSpineData_Front(enchant);
            m_spine.initialSkinName = data.GetSkinName_Front(enchant);
            // Initialize(true) rebuilds the skeleton, so the new asset and skin take effect.
            m_spine.Initialize(true);
        }
    }

    public void SetDepth(int depth)
    {
        if (m_spine) Util.SetSpineDepth(m_spine, depth);
    }
}
