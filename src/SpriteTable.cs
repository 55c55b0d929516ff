using UnityEngine;

/// <summary>
/// A row of sprites laid out side by side; TotalWidth is the summed width of the active child
/// sprites plus the padding between them.
/// </summary>
public class SpriteTable : MonoBehaviour
{
    public float padding;

    public float TotalWidth
    {
        get
        {
            float width = 0f;
            int count = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf)
                    continue;

                UISprite sprite = child.GetComponent<UISprite>();
                if (sprite)
                {
                    width += sprite.width;
                    ++count;
                }
            }
            return 0 < count ? width + padding * (count - 1) : 0f;
        }
    }
}
