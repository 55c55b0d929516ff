/*
 * Pins the object's local y to the top, center or bottom of the UI, once at Start, using the UI
 * root's manualHeight; x and z are kept.
 */
using UnityEngine;
public class dhVerticalAnchor : MonoBehaviour {
	private Transform m_cacheTransform;
	private GameObject m_cacheGameObject;
	public Transform cacheTransform {
		get { if(!m_cacheTransform) m_cacheTransform = transform; return m_cacheTransform; }
		protected set { m_cacheTransform = value; }
	}
	public GameObject cacheGameObject {
		get { if(!m_cacheGameObject) m_cacheGameObject = gameObject; return m_cacheGameObject; }
		protected set { m_cacheGameObject = value; }
	}
	public enum Side:int {
		Top,
		Center,
		Bottom
	}
	public Side side;

	void Start() {
		// Applied only once, so later changes to side or manualHeight have no effect.
		Set();
	}

	private void Set() {
		Vector3 pt = cacheTransform.localPosition;
		switch(side) {
		case Side.Top:{
			float height = UI_Singleton<UIManager>.Instance.uiRoot.manualHeight;
			// Half the manual height: a manualHeight of 720 puts Top at y 360 and Bottom at -360.
			pt.y =  height * 0.5f;
		}break;
		case Side.Center:{
			pt.y = 0;
		}break;
		case Side.Bottom:{
			float height = UI_Singleton<UIManager>.Instance.uiRoot.manualHeight;
			pt.y = -height * 0.5f;
		}break;
		}

		cacheTransform.localPosition = pt;
	}
}
