/*
 * A row for one player stat that can play a one-shot effect skeleton with a sound and can move
 * that effect's renderer to a given sorting order. Refresh has an empty body.
 */
using UnityEngine;

public class PlayerInfoStatCell : MonoBehaviour
{
    public DragonStatus dragonStatus = DragonStatus.None;

    public UILabel m_valueLabel;
    public UILabel m_incrementValue;

    public PlayerInfoPopup m_popup;
    public Spine.Unity.SkeletonAnimation m_effectSpine;

    public void Refresh()
    {

    }


    public void SetDepth(int depth)
    {
        if (m_effectSpine)
        {
            // The sorting order is written on the MeshRenderer itself. Without a renderer, nothing
            // changes.
            MeshRenderer mr =  m_effectSpine.GetComponent<MeshRenderer>();
            if (mr)
                mr.sortingOrder = depth;
        }
    }

    public void ShowEffect() {
        if (m_effectSpine) {
            m_effectSpine.gameObject.SetActive(true);
            m_effectSpine.Initialize(true);
            // Loop is false, so the effect plays once per call.
            m_effectSpine.state.SetAnimation(0, "animation", false);
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "level_point");
        }
    }

    public void onClickPlus()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
    }
}
