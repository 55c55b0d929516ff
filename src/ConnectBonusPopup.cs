/*
 * Shows the attendance bonus from the user's current values and plays a claim animation on the
 * first tap. When that animation ends, the popup closes with its hide animation. The scroll
 * reward, and the animation variant that goes with it, appear only when the scroll bonus is above
 * zero.
 */
using UnityEngine;

#region ConnectBonusPopupData
public class ConnectBonusPopup : PopupUI
{
    public UILabel m_emptyTimeLabel;
    public UILabel m_goldLabel;
    public UILabel m_eggLabel;
    public UILabel m_scrollLabel;

    public Spine.Unity.SkeletonAnimation m_effectSpine;
    public UIGrid m_grid;

    public GameObject m_scrollObject;

    /// <summary>
    /// Private click guard. Nothing in this class sets it back to true, so each popup instance
    /// reacts only to its first click.
    /// </summary>
    bool valid = true;
    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        if(m_emptyTimeLabel)
        {
            m_emptyTimeLabel.text = string.Format(LangPack.Get("EmptyTime"), DDUser.Instance.AttendDuration);
        }

        if(m_goldLabel)
        {
            m_goldLabel.text = string.Format("{0}", DDUser.Instance.AttendBonusGold);
        }

        if(m_eggLabel)
        {
            m_eggLabel.text = string.Format("{0}", DDUser.Instance.AttendBonusEgg);
        }

        if(m_scrollLabel)
        {
            m_scrollLabel.text = string.Format("{0}", DDUser.Instance.AttendBonusScroll);
        }

        if(m_scrollObject)
        {
            m_scrollObject.SetActive(0 < DDUser.Instance.AttendBonusScroll);
        }

        if(m_grid)
        {
            // Repositions the grid after the scroll entry's active state has changed.
            m_grid.Reposition();
        }

        if(m_effectSpine)
        {
            var meshRender = m_effectSpine.GetComponent<MeshRenderer>();
            if (meshRender)
            {
                // Places the effect two steps above the popup's base depth.
                meshRender.sortingOrder = LowDepth + 2;
            }
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }

    void hideAnimation()
    {
        HideAnimation();
    }

    public void onClick()
    {
        if (valid)
        {
            valid = false;
            SoundManager.instance.PlaySound(SoundManager.SoundType.effect, "get_gold", false);
            if (m_effectSpine)
            {
                m_effectSpine.gameObject.SetActive(true);
                m_effectSpine.Initialize(true);

                // A scroll bonus above zero picks the "login_bonus_2" animation; otherwise
                // "login_bonus" plays.
                m_effectSpine.state.SetAnimation(0, 0 < DDUser.Instance.AttendBonusScroll ? "login_bonus_2" : "login_bonus", false);
                // When the claim animation completes, waits 0.1 seconds and then runs the base
                // hide animation through hideAnimation, which Invoke calls by name.
                m_effectSpine.state.Complete += delegate (Spine.TrackEntry trackEntry)
                {
                    Invoke("hideAnimation", 0.1f);
                };
            }
        }        
    }
}
#endregion
