using UnityEngine;

/// <summary>
/// Shop product cell: name and icon of its ShopData; the buy button's value is written by the subclass.
/// </summary>
public class AbstractShopCell : MonoBehaviour
{
    public UILabel m_nameLabel;
    public UISprite m_iconSprite;
    public dhUIButton m_button;

    public ShopData Data { get; protected set; }

    public void Show(ShopData data)
    {
        Data = data;
        _SetLayout();
    }

    protected virtual void _SetLayout()
    {
        if (Data)
        {
            if (m_nameLabel)
            {
                m_nameLabel.text = Data.name;
            }
            if (m_iconSprite)
            {
                m_iconSprite.spriteName = Data.IconFileName;
            }
        }
    }

    public virtual void onClick()
    {
    }
}
