/*
 * Reports the width and height of one aligned object so AlignTools can lay it out. Type picks
 * which component supplies the raw size. That size is raised to at least FixedSize and then
 * multiplied by the object's own local scale. Sizes are read fresh on every access; nothing is
 * cached.
 */
using UnityEngine;

public class AlignItem : MonoBehaviour {
    /// <summary>
    /// totalCheckType has no case in Width or Height, so an item of that type measures as FixedSize
    /// times scale.
    /// </summary>
    public enum ItemType
    {
        Sprite = 0,
        Label,
        Collider,
		SpriteTable,
		Texture,
		Fixed,
		SpriteRenderer,
        totalCheckType,
    }
    public ItemType Type;
	/// <summary>
	/// AlignTools sets this on every item in its list, active or not, each time it lays them out.
	/// </summary>
	public AlignTools alignTools;


    /// <summary>
    /// The Collider is looked up once and then reused; the lookup repeats while no Collider is
    /// attached.
    /// </summary>
    public Collider colliderCached
    {
		get
		{
	        if (!m_collider)
	        {
				m_collider = GetComponent<Collider>();
	        }
	        return m_collider;
		}
    }
    Collider m_collider;

    public Transform cachedTransform
		{
				get
		        {
					if(m_cachedTransform == null )
						m_cachedTransform = transform;
					
					return m_cachedTransform;
				}
				
				set
				{
					m_cachedTransform = value;
				}
		}
		
		Transform m_cachedTransform;

    /// <summary>
    /// This reads activeSelf rather than activeInHierarchy, so an item under an inactive parent
    /// still counts as active for alignment.
    /// </summary>
    public bool IsActive
    {
		get
		{
	    	return gameObject.activeSelf;
		}
		set{
	    	gameObject.SetActive(value);
		}
    }

    /// <summary>
    /// Example: a Sprite 100 wide with FixedSize.x 120 and localScale.x 0.5 gives Max(100, 120) *
    /// 0.5 = 60. The Collider, Label, Sprite, SpriteTable and Texture cases require the matching
    /// component to be attached.
    /// </summary>
    public float Width
    {
        get
        {
            float result = 0.0f;
            switch (Type)
            {
                case ItemType.Collider:
					result = gameObject.GetComponent<BoxCollider2D>().size.x;
                    break;

                case ItemType.Label:
                    result = gameObject.GetComponent<UILabel>().printedSize.x;
                    break;

                case ItemType.Sprite:
                    result = gameObject.GetComponent<UISprite>().width;
                    break;
				case ItemType.SpriteTable:
					result = gameObject.GetComponent<SpriteTable>().TotalWidth;
					break;

				case ItemType.Texture:
					result = gameObject.GetComponent<UITexture>().width;
					break;
				case ItemType.Fixed:
					result = FixedSize.x;
					break;
				case ItemType.SpriteRenderer:

					SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
					if(sprite != null && sprite.sprite != null && sprite.sprite.texture != null)
						result = sprite.sprite.texture.width/100.0f;
					break;
            }
			
			result = Mathf.Max(result , FixedSize.x);
			result = result*transform.localScale.x;
            return result;
        }
    }

    public float Height
    {
        get
        {
			float result = 0.0f;
            switch (Type)
            {
                case ItemType.Collider:
					// The height comes from BoxCollider2D size, as Width does. SpriteTable has
					// no case here, so it falls back to
					// FixedSize.y.
					result = gameObject.GetComponent<BoxCollider2D>().size.y;
                    break;

                case ItemType.Label:
                    result = GetComponent<UILabel>().printedSize.y;
                    break;

                case ItemType.Sprite:
                    result = GetComponent<UISprite>().height;
                    break;
				
				case ItemType.Texture:
					result = gameObject.GetComponent<UITexture>().height;
					break;
				case ItemType.Fixed:
					result = FixedSize.y;
					break;
				case ItemType.SpriteRenderer:
					
					SpriteRenderer sprite = gameObject.GetComponent<SpriteRenderer>();
					if(sprite != null && sprite.sprite != null && sprite.sprite.texture != null)
						result = sprite.sprite.texture.height/100.0f;
					
					break;
            }
			
			result = Mathf.Max(result , FixedSize.y);
			result = result*transform.localScale.y;
			return result;
        }
    }

	public Vector2 FixedSize = Vector2.zero;
}
