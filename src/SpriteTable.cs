using UnityEngine;

/// <summary>
/// A row of sprites laid out side by side; TotalWidth is the summed width of the active child
/// sprites.
/// </summary>
public class SpriteTable : MonoBehaviour
{
    public float TotalWidth
    {
        get
        {
            float width = 0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                UISprite sprite = child.GetComponent<UISprite>();
                if (child.gameObject.activeSelf && sprite)
                    width += sprite.width;
            }
            return width;
        }
    }
}
