/*
 * Holds references to a button, its label and two sprites for other code to use, plus a lazily
 * cached Transform and GameObject; it has no behaviour of its own.
 */
using UnityEngine;
public class dhUILabelButton : MonoBehaviour {
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;
	public Transform cacheTransform {
		// Caches on first access and refetches if the cached object was destroyed.
		get { if(!m_cacheTransform) m_cacheTransform = transform; return m_cacheTransform; }
		protected set { m_cacheTransform = value; }
	}
	public GameObject cacheGameObject {
		get { if(!m_cacheGameObject) m_cacheGameObject = gameObject; return m_cacheGameObject; }
		protected set { m_cacheGameObject = value; }
	}
	public UIButton Button;
	public UILabel Label;
	public UISprite Sprite;
	public UISprite SelectSprite;
}
