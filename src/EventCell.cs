/*
 * Holds one event entry in a list: it stores the event and tracks whether the cell is shown or
 * parked for reuse. Show and Hide toggle the GameObject and update status. Transform and
 * GameObject lookups are cached lazily.
 */
using UnityEngine;
using Lorneren;

public class EventCell : MonoBehaviour
{
    /// <summary>
    /// Filled on first access. A missing or destroyed reference tests false, so the getter fetches
    /// it again.
    /// </summary>
    private Transform m_cacheTransform = null;
    private GameObject m_cacheGameObject = null;
    public new Transform cacheTransform
    {
        get
        {
            if (!m_cacheTransform)
                m_cacheTransform = base.transform;
            return m_cacheTransform;
        }
        protected set
        {
            m_cacheTransform = value;
        }
    }
    public new GameObject cacheGameObject
    {
        get
        {
            if (!m_cacheGameObject)
                m_cacheGameObject = base.gameObject;
            return m_cacheGameObject;
        }
        protected set
        {
            m_cacheGameObject = value;
        }
    }

    /// <summary>
    /// Starts as Cache. Show sets Show and Hide sets Cache, and None is never assigned by this
    /// class.
    /// </summary>
    [HideInInspector]
    public Status status = Status.Cache;

    public UILabel m_label;

    public Lorneren.Event Data;

    public enum Status
    {
        Cache,
        Show,
        None,
    }

    /// <summary>
    /// 출력
    /// </summary>
    public void Show(Lorneren.Event e)
    {
        status = Status.Show;

        // The event is kept so other code can read which event this cell represents.
        Data = e;

        cacheGameObject.SetActive(true);
    }

    /// <summary>
    /// 숨김
    /// </summary>
    public void Hide()
    {
        status = Status.Cache;

        cacheGameObject.SetActive(false);
    }
}
