/*
 * Fills one friend row. A null friend returns at once and leaves the earlier text in place.
 */
using UnityEngine;

/// <summary>
/// Friend row: name, level and tier icon.
/// </summary>
public class FriendInfoUI : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UILabel m_levelLabel;
    public UISprite m_tierSprite;

    public void Show(Friend friend)
    {
        if (!friend)
        {
            return;
        }
        if (m_nameLabel) m_nameLabel.text = friend.fullName;
        // The level shows as "LV." followed by the number, so 12 gives LV.12.
        if (m_levelLabel) m_levelLabel.text = string.Format("LV.{0}", friend.level);
        if (m_tierSprite)
        {
            TierData tier = TierTable.GetData(friend.tier);
            // The tier icon is hidden when the tier has no table row, and its sprite is set only
            // when a row is found.
            m_tierSprite.cachedGameObject.SetActive(tier);
            if (tier) m_tierSprite.spriteName = tier.IconFileName;
        }
    }
}
