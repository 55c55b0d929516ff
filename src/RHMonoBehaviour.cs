/*
 * Base component that caches its own Transform and GameObject on first read and fetches them again
 * when the cached reference is null or destroyed; subclasses may set either cache directly.
 */
using UnityEngine;

public class RHMonoBehaviour : MonoBehaviour
{
	protected Transform m_cacheTransform;
	protected GameObject m_cacheGameObject;

	public Transform cacheTransform {
		get {
			if( !m_cacheTransform ) {
				m_cacheTransform = transform;
			}
			return m_cacheTransform;
		}
		protected set {
			m_cacheTransform = value;
		}
	}

	public GameObject cacheGameObject {
		get {
			if( !m_cacheGameObject ) {
				m_cacheGameObject = gameObject;
			}
			return m_cacheGameObject;
		}
		protected set {
			m_cacheGameObject = value;
		}
	}

}
