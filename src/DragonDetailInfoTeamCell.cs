/*
 * Shows one team member's icon with an optional cover overlay, and hides the slot when unused.
 */
using UnityEngine;

public class DragonDetailInfoTeamCell : RHMonoBehaviour
{
    public UISprite m_dragonIconSprite;
    public GameObject m_coverObject;

    public void Show(string iconFileName, bool isCover)
    {
        cacheGameObject.SetActive(true);

        if (m_dragonIconSprite)
            m_dragonIconSprite.spriteName = iconFileName;

        if (m_coverObject)
            m_coverObject.SetActive(isCover);
    }

    public void Hide()
    {
        cacheGameObject.SetActive(false);
    }
}
