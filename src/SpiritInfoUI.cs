using UnityEngine;
using Spine.Unity;

/// <summary>
/// Spirit panel: name, level, enchant, element and spine. Where the view has an evolve button, it
/// shows while a next grade exists and opens the evolution popup over the popup holding this panel.
/// </summary>
public class SpiritInfoUI : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_levelLabel;
    public UILabel m_enchantLabel;
    public UISprite m_elementalSprite;
    public SkeletonAnimation m_spine;
    public GameObject m_evolveButtonObject;

    Spirit m_spirit;

    public void Show(Spirit spirit)
    {
        if (!spirit)
        {
            return;
        }
        m_spirit = spirit;
        if (m_evolveButtonObject) m_evolveButtonObject.SetActive(SpiritMaterialTable.GetData(SpiritMaterialData.Type.Evolution, spirit.SpiritData.grade + 1));
        if (m_nameLabel) m_nameLabel.text = spirit.SpiritData.name;
        if (m_levelLabel) m_levelLabel.text = string.Format("LV.{0}", spirit.Level);
        if (m_enchantLabel) m_enchantLabel.text = string.Format("+{0}", spirit.Enchant);
        if (m_elementalSprite) m_elementalSprite.spriteName = string.Format("attribute_{0}", spirit.Elemental.ToString().ToLower());
        if (m_spine)
        {
            m_spine.skeletonDataAsset = spirit.SpiritData.GetSpineData();
            m_spine.initialSkinName = spirit.SpiritData.ForntSkin;
            m_spine.Initialize(true);
        }
    }

    public void onClickEvolve()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        if (m_spirit)
        {
            PopupUI.ShowPopup(PopupType.SpiritEvolvePopup, new SpiritEvolvePopupData(m_spirit, GetComponentInParent<PopupUI>()));
        }
    }

    public void SetDepth(int depth)
    {
        if (m_spine)
        {
            Util.SetSpineDepth(m_spine, depth);
        }
    }
}
