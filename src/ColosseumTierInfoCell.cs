/*
 * Shows a tier's icon at its native atlas size and the tier's description. A null tier leaves the
 * cell unchanged.
 */
using UnityEngine;

public class ColosseumTierInfoCell : MonoBehaviour
{
    public UISprite m_iconSprite;
    public UILabel m_label;

    public void Show(TierData data)
    {
        if (data)
        {
            if (m_iconSprite)
            {
                m_iconSprite.spriteName = data.IconFileName;
                m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
                m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            }

            if (m_label)
                m_label.text = data.descript;
        }
    }
}
