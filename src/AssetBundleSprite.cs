using UnityEngine;

/// <summary>
/// Sprite set by file name; an empty name hides it.
/// </summary>
public class AssetBundleSprite : MonoBehaviour
{
    public UISprite m_sprite;

    public void Render(string fileName)
    {
        if (m_sprite)
        {
            m_sprite.cachedGameObject.SetActive(!string.IsNullOrEmpty(fileName));
            m_sprite.spriteName = fileName;
        }
    }
}
