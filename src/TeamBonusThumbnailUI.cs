/*
 * Shows a team bonus's icon and name from TeamBuffTable and opens its detail popup on click. The
 * click sends the id given to the last Show call.
 */
using UnityEngine;

/// <summary>
/// Icon and name of one team bonus (TeamBuff row).
/// </summary>
public class TeamBonusThumbnailUI : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_nameLabel;

    int m_buffID;

    public void Show(int buffID)
    {
        m_buffID = buffID;
        TeamBuffData data = TeamBuffTable.GetData(buffID);
        // An id with no row hides the thumbnail, but m_buffID is still stored, so a click would
        // send that id.
        cacheGameObject.SetActive(data);
        if (data)
        {
            // For example, id 3 uses the sprite "teambonus_3".
            if (m_iconSprite) m_iconSprite.spriteName = string.Format("teambonus_{0}", data.id);
            if (m_nameLabel) m_nameLabel.text = data.name;
        }
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }

    public void onClick()
    {
        SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, SoundManager.effectSoundName.btn_main.ToString());
        PopupUI.ShowPopup(PopupType.TeamBonusPopup, new TeamBonusPopupData(m_buffID));
    }
}
