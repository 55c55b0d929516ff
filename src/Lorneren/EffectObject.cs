using UnityEngine;
using System.Collections;

namespace Lorneren {
	/// <summary>
	/// Base of the pooled effects. Shown by EffectObjectPool; HideObject gives it back to the pool, or
	/// destroys it when isAutoDestory is set (effects made on demand are destroyed, kept ones are reused).
	/// </summary>
	public class EffectObject : MonoBehaviour {
		public string effectType;
		public bool isAutoDestory = true;

		protected bool m_isShow = false;
		public bool isShow {
			get { return m_isShow; }
		}

		protected Transform m_cachedTransform;
		public Transform cachedTransform {
			get {
				if (m_cachedTransform == null) {
					m_cachedTransform = transform;
				}
				return m_cachedTransform;
			}
		}

		System.Action m_endCallback;
		System.Action m_endAction;
		Coroutine m_popCoroutine;

		/// <summary>
		/// Loads the effect prefab "DD/Effect/{effectType}"; null when there is none.
		/// </summary>
		public static EffectObject CreateEffectObject(string effectType) {
			GameObject prefab = ResourcesManager.LoadAsset<GameObject>(AssetManager.AssetBundleType.None, string.Format("DD/Effect/{0}", effectType));
			if (prefab == null) {
				Debug.LogWarning(string.Format("Not found effect : {0}", effectType));
				return null;
			}

			GameObject obj = Instantiate(prefab);
			obj.name = effectType;
			EffectObject effectObject = obj.GetComponent<EffectObject>();
			if (effectObject == null) {
				Destroy(obj);
				return null;
			}

			effectObject.effectType = effectType;
			obj.SetActive(false);
			return effectObject;
		}

		public virtual void ShowObject(System.Action endCallback = null) {
			m_isShow = true;
			m_endCallback = endCallback;
			m_endAction = null;
			gameObject.SetActive(true);
		}

		/// <summary>
		/// Runs once when the effect is hidden, after the callback given to ShowObject.
		/// </summary>
		public void SetEndAction(System.Action action) {
			m_endAction = action;
		}

		/// <summary>
		/// Drops pop out of the killed unit: after the delay they jump up and land a little to the side.
		/// </summary>
		public void StartPopEffect(float delayTime) {
			if (m_popCoroutine != null) {
				StopCoroutine(m_popCoroutine);
			}
			m_popCoroutine = StartCoroutine(_PopEffect(delayTime));
		}

		IEnumerator _PopEffect(float delayTime) {
			Vector3 startPos = cachedTransform.localPosition;
			Vector3 endPos = startPos + new Vector3(Random.Range(-0.3f, 0.3f), Random.Range(-0.1f, 0.05f), 0f);

			if (0f < delayTime) {
				yield return new WaitForSeconds(delayTime);
			}

			float popTime = 0.4f;
			float timer = 0f;
			while (timer < popTime) {
				timer += Time.deltaTime;
				float rate = Mathf.Clamp01(timer / popTime);
				Vector3 pos = Vector3.Lerp(startPos, endPos, rate);
				pos.y += Mathf.Sin(rate * Mathf.PI) * 0.3f;
				cachedTransform.localPosition = pos;
				yield return null;
			}

			m_popCoroutine = null;
		}

		public virtual void HideObject() {
			m_isShow = false;

			if (m_popCoroutine != null) {
				StopCoroutine(m_popCoroutine);
				m_popCoroutine = null;
			}

			System.Action endCallback = m_endCallback;
			System.Action endAction = m_endAction;
			m_endCallback = null;
			m_endAction = null;

			if (endCallback != null) {
				endCallback();
			}
			if (endAction != null) {
				endAction();
			}

			EffectObjectPool pool = Singleton<EffectObjectPool>.Instance;
			if (isAutoDestory || pool == null) {
				if (pool != null) {
					pool.DestoryObject(this);
				}
				Destroy(gameObject);
			}
			else {
				gameObject.SetActive(false);
				pool.DeactiveUnit(this);
			}
		}
	}
}
