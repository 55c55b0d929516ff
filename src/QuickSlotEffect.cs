/*
 * A reusable flying icon. Show marks it in use, sets the icon from an inventory entry, places it
 * at a point and plays its position and alpha tweens forward. Hide deactivates it, marks it Cache
 * and rewinds both tweens, so the next Show starts them from the beginning. The status field lets
 * callers tell instances in use from free ones.
 */
using UnityEngine;

public class QuickSlotEffect : MonoBehaviour
{
    public enum Status
    {
        Show,
        Cache,
        None,
    }

    private Transform m_cacheTransform;
    public Transform cacheTransform
    {
        get
        {
            // Looks up transform on first access and reuses the stored reference after that.
            if(!m_cacheTransform)
            {
                m_cacheTransform = transform;
            }
            return	m_cacheTransform;
        }
        protected set {
            m_cacheTransform = value;
        }
    }
    private GameObject m_cacheGameObject;
    public GameObject cacheGameObject
    {
        get
        {
            if(!m_cacheGameObject)
            {
                m_cacheGameObject = gameObject;
            }
            return	m_cacheGameObject;
        }
        protected set {
            m_cacheGameObject = value;
        }
    }

    public TweenAlpha m_tweenAplha;
    public TweenPosition m_tweenPosition;
    public UISprite m_iconSprite;

    [HideInInspector]
    public Status status = Status.Cache;

    public void Show(InventoryEntity data, Vector3 pt)
    {
        status = Status.Show;
        cacheGameObject.SetActive(true);

        if(m_iconSprite)
        {
            m_iconSprite.spriteName = data.IconFileName;
            m_iconSprite.width = m_iconSprite.GetAtlasSprite().width;
            m_iconSprite.height = m_iconSprite.GetAtlasSprite().height;
            // Color and the icon's local offset are reset before the tweens play, so each showing
            // starts from the same state.
            m_iconSprite.color = Color.white;
            m_iconSprite.cachedTransform.localPosition = Vector3.zero;
        }

        cacheTransform.localPosition = pt;

        if(m_tweenPosition)
        {
            m_tweenPosition.PlayForward();
        }
        if(m_tweenAplha)
        {
            m_tweenAplha.PlayForward();
        }
    }

    public void Hide()
    {
        status = Status.Cache;
        cacheGameObject.SetActive(false);

        if(m_iconSprite)
        {
            m_iconSprite.color = Color.white;
            m_iconSprite.cachedTransform.localPosition = Vector3.zero;
        }
        
        if(m_tweenPosition)
        {
            // ResetToBeginning rewinds without playing; the PlayForward in the next Show then runs
            // from the start.
            m_tweenPosition.ResetToBeginning();
        }
        if(m_tweenAplha)
        {
            m_tweenAplha.ResetToBeginning();
        }
    }
}
