using UnityEngine;

/// <summary>
/// A material requirement: icon and "have/need", red while there is too little.
/// </summary>
public class MaterialUI : RHMonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_countLabel;

    public void Show(ItemData data, int count, int needCount)
    {
        cacheGameObject.SetActive(true);
        if (m_iconSprite && data) m_iconSprite.spriteName = data.IconFileName;
        if (m_countLabel)
        {
            m_countLabel.text = string.Format(count < needCount ? "[ff5454]{0}[-]/{1}" : "{0}/{1}", count, needCount);
        }
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }
}
