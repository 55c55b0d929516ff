/*
 * Shows one colosseum reward as an icon plus a quantity. The icon depends on the reward type.
 */
using UnityEngine;

public class ColosseumResultCell : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_valueLabel;
    public void Show(Lorneren.RewardInfo rewardInfo)
    {
        // Icons are drawn at half scale by default. Only DivineStone items are drawn at full
        // scale.
        Vector3 scale = new Vector3(0.5f, 0.5f);
        string iconname = string.Empty;
        // Reward types other than gold and item, and item ids with no table entry, leave the
        // sprite name empty.
        switch ((MessageTakeType)rewardInfo.rewardType)
        {
            case MessageTakeType.gold:
                iconname = "shop_gold_4";
                break;
            case MessageTakeType.item:
                ItemData data = ItemTable.GetData(rewardInfo.rewardID);
                if (data)
                {
                    iconname = data.IconFileName;
                    if (data.itemType == ItemType.DivineStone)
                    {
                        scale = Vector3.one;
                    }
                }
                break;
        }

        if (m_iconSprite)
        {
            m_iconSprite.spriteName = iconname;
            // The widget takes the atlas sprite's native pixel size first, and the scale is
            // applied on top of that.
            m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
            m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            m_iconSprite.cachedTransform.localScale = scale;
        }
        if (m_valueLabel)
            m_valueLabel.text = string.Format("{0}", rewardInfo.rewardQuantity);
    }
}
