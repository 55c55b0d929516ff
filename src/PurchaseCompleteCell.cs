/*
 * Shows one purchased reward as an icon and a grouped count. The JSON overload reads type and
 * count, maps gold to a fixed sprite and items to their ItemTable icon, then calls the sprite
 * overload with a scale. Other types, or unknown items, leave the cell active with its earlier
 * content. The Transform and GameObject lookups are cached lazily.
 */
using UnityEngine;

public class PurchaseCompleteCell : MonoBehaviour {

    Transform m_cacheTransform;
    public Transform cacheTransform {
        get {
            // Unity's boolean test also treats a destroyed object as missing, so the cache is
            // filled again in that case.
            if (!m_cacheTransform)
                m_cacheTransform = transform;
            return m_cacheTransform;
        }
        protected set {
            m_cacheTransform = value;
        }
    }

    GameObject m_cacheGameObject;
    public GameObject cacheGameObject {
        get {
            if (!m_cacheGameObject)
                m_cacheGameObject = gameObject;
            return m_cacheGameObject;
        }
        protected set {
            m_cacheGameObject = value;
        }
    }

    public UISprite m_iconSprite;
    public UILabel m_valueLabel;

    public void Show(string spriteName, Vector3 iconScale, int value)
    {
        if (m_iconSprite)
        {
            m_iconSprite.spriteName = spriteName;
            // Width and height are reset to the atlas sprite's native size before scaling, so
            // iconScale is relative to that size.
            m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
            m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            m_iconSprite.cachedTransform.localScale = iconScale;
        }
        if (m_valueLabel)
        {
            // The "#,###0" format groups thousands: 1234567 shows as 1,234,567, and 0 shows as 0.
            m_valueLabel.text = string.Format("{0:#,###0}", value);
        }
    }

    public void Show(JSONObject obj) {
        cacheGameObject.SetActive(true);
        MessageTakeType type = (MessageTakeType)obj.GetInt("type");
        int count = obj.GetInt("count");
        if(type == MessageTakeType.gold) {
            Show("shop_gold", new Vector3(0.9f, 0.9f, 1), count);
        } else if (type == MessageTakeType.item) {
            ItemData data = ItemTable.GetData(obj.GetInt("itemId"));
            if (data) {
                Show(data.IconFileName, new Vector3(0.6f, 0.6f, 1), count);
            }
        }
    }
}
