/*
 * Shows one item's icon, optional background and optional bonus value from ItemData, sizing each
 * sprite to its atlas image. Hide turns all three parts off, and Show turns them back on only as
 * the data calls for. When the data converts to false, Show changes nothing.
 */
using UnityEngine;

public class SimpleItemUI : MonoBehaviour {
    public UISprite m_iconSprite;
    public UISprite m_bgSprite;
    public UILabel m_valueLabel;

    public void Show(ItemData data)
    {
        if ((bool)data)
        {
            SetIconSprite(data.IconFileName);

            if (m_bgSprite)
            {
                // The background shows only for names longer than one character, so an empty name
                // hides it.
                m_bgSprite.cachedGameObject.SetActive(1 < data.BGFileName.Length);
                if (m_bgSprite.cachedGameObject.activeSelf)
                {
                    m_bgSprite.spriteName = data.BGFileName;
                    m_bgSprite.width = m_bgSprite.GetAtlasSprite().width;
                    m_bgSprite.height = m_bgSprite.GetAtlasSprite().height;
                }
            }

            if (m_valueLabel)
            {
                // The value needs a buff type and a positive number; a Fixed unit turns 5 into
                // "+5", and any other unit turns it into "5%".
                m_valueLabel.cachedGameObject.SetActive(null != data.BuffType && 0 < data.Value);
                if (m_valueLabel.cachedGameObject.activeSelf)
                {
                    m_valueLabel.text = string.Format(data.unit == ItemData.Unit.Fixed ? "+{0}" : "{0}%", data.Value);
                }
            }
        }
    }

    public void SetIconSprite(string file)
    {
        if(m_iconSprite)
        {
            // The icon is reactivated because Hide may have turned it off.
            m_iconSprite.cachedGameObject.SetActive(true);
             m_iconSprite.spriteName = file;
             m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
             m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
        }
    }
    public void SetIconSpriteScale(Vector3 scale)
    {
        if(m_iconSprite)
        {
             // Show and Hide leave this scale unchanged.
             m_iconSprite.cachedTransform.localScale = scale;
        }
    }

    public void Hide()
    {
        if(m_iconSprite)
        {
            m_iconSprite.cachedGameObject.SetActive(false);
        }
        
        if(m_bgSprite)
        {
            m_bgSprite.cachedGameObject.SetActive(false);
        }

        if(m_valueLabel)
        {
            m_valueLabel.cachedGameObject.SetActive(false);
        }
    }
}
