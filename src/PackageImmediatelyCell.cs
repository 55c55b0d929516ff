/*
 * Shows one package reward as an icon with its amount, plus an optional completed mark.
 */
using UnityEngine;

public class PackageImmediatelyCell : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_valueLabel;
    public GameObject m_completeObject;
	
    public void Show(PackageData data)
    {
        // Types not listed below leave the sprite name empty and the scale at one.
        string iconFileName = string.Empty;
        var iconScale = Vector3.one;
        if(data.Type == MessageTakeType.item)
        {
            var itemData = ItemTable.GetData(data.RewardID);
            if(itemData)
            {
                iconFileName = itemData.IconFileName;
            }
            // Items get 0.6 scale even when the item id is unknown and the name stays empty.
            iconScale = new Vector3(0.6f, 0.6f, 1.0f);
        }
        else if(data.Type == MessageTakeType.gold)
        {
            iconFileName = "shop_gold";
            iconScale = new Vector3(0.8f, 0.8f, 1.0f);
        }
        else if(data.Type == MessageTakeType.diamond)
        {
            iconFileName = "shop_dia_2";
            iconScale = new Vector3(0.6f, 0.6f, 1.0f);
        }
		else if(data.Type == MessageTakeType.recipeDragon)
		{
			iconFileName = "shop_scroll";
			iconScale = new Vector3(0.6f, 0.6f, 1.0f);
		}
		else if (data.Type == MessageTakeType.gachaEgg)
		{
			iconFileName = "shop_egg";
			iconScale = new Vector3(0.8f, 0.8f, 1.0f);
		}
        Show(iconFileName, iconScale, data.Value);
    }
	
    public void Show(string iconFileName, Vector3 iconScale, int value)
    {
        if(m_iconSprite)
        {
            m_iconSprite.spriteName = iconFileName;
            // The sprite is reset to its atlas entry's size before scaling, so the scale applies
            // to the native size; for example, a diamond ends at 0.6 of it.
            m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
            m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            m_iconSprite.cachedTransform.localScale = iconScale;
        }
        if(m_valueLabel)
        {
            m_valueLabel.text = string.Format("{0}", value);
        }
    }
	
    public void SetComplete(bool b)
    {
        if(m_completeObject)
        {
            // The completed overlay is toggled apart from Show, which never changes it.
            m_completeObject.SetActive(b);
        }
    }
}
