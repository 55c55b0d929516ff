/*
 * Fills the attendance popup before it opens. It reads the current attendance count, looks up that
 * day's row in the attendance table and builds an icon name and a reward line for the reward kind.
 * Only then does it pass the arguments on to the base popup setup.
 */
using UnityEngine;

/// <summary>
/// Shows today's attendance day (DDUser.AttendanceCount) and that day's reward from the
/// attendance table. The reward itself was given by the attend request.
/// </summary>
public class AttendancePopup : PopupUI
{
    public UILabel m_dayLabel;
    public UILabel m_rewardLabel;
    public UISprite m_rewardIconSprite;

    public override void SetPopupInfo(PopupType popupType, PopupData popupData, System.Action okAction = null, System.Action cancelAction = null, object param = null)
    {
        int day = DDUser.Instance.AttendanceCount;

        if (m_dayLabel)
        {
            m_dayLabel.text = string.Format(LangPack.Get("AttendanceDay"), day);
        }

        // Days count from 1 and the table list from 0, so day 3 reads Datas[2]. A count of 0, or
        // one past the table, finds no row and leaves the reward label and icon as they were.
        AttendanceData data = (0 < day && day <= AttendanceTable.Datas.Count) ? AttendanceTable.Datas[day - 1] : null;
        if (data != null)
        {
            string iconName = null;
            string rewardText = null;
            if (data.TakeType == MessageTakeType.item)
            {
                ItemData itemData = ItemTable.GetData(data.RewardId);
                if (itemData)
                {
                    iconName = itemData.IconFileName;
                    // Item rewards read as the item name, then x, then RewardValue; a RewardValue
                    // of 5 gives "... x5".
                    rewardText = string.Format("{0} x{1}", itemData.name, data.RewardValue);
                }
            }
            else if (data.TakeType == MessageTakeType.dragon)
            {
                UnitData dragonData = DragonTable.GetData(data.RewardId);
                if (dragonData)
                {
                    iconName = dragonData.IconFileName;
                    // Dragon rewards put the reinforcement level before the dragon name;
                    // Reinforcement 3 gives "+3" and then the name.
                    rewardText = string.Format("+{0} {1}", data.Reinforcement, dragonData.name);
                }
            }
            else
            {
                // Every other kind is treated as currency: gold gets the gold icon and any other
                // kind the diamond icon. The text comes from the language key MessageDesc_
                // followed by the kind's name, with RewardValue filled in.
                iconName = data.TakeType == MessageTakeType.gold ? "shop_gold" : "shop_dia";
                rewardText = string.Format(LangPack.Get(string.Format("MessageDesc_{0}", data.TakeType)), data.RewardValue);
            }

            // A table lookup that fails leaves rewardText null, so the label keeps its earlier
            // text.
            if (m_rewardLabel && rewardText != null)
            {
                m_rewardLabel.text = rewardText;
            }

            if (m_rewardIconSprite && iconName != null)
            {
                m_rewardIconSprite.spriteName = iconName;
            }
        }
        base.SetPopupInfo(popupType, popupData, okAction, cancelAction, param);
    }
}
