/*
 * Keeps lists of idle EffectObject instances per effect type and parks them under one "2_Effects"
 * child that survives scene loads. ShowObject takes the first idle object of a type, or creates
 * one when allowed. It then removes that object from the list and shows it, and the placement
 * overloads reparent it afterwards. DeactiveUnit returns an object to its list and parks it out of
 * view. DestoryObject only drops an object from the list, and CreateEffect fills lists ahead of
 * use.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorneren {
	public class EffectObjectPool : Singleton<EffectObjectPool>
	{
		public Transform effect { get; private set; }
		/// <summary>
		/// Idle objects per effect type. ShowObject removes an entry when it hands it out, and
		/// DeactiveUnit adds it back.
		/// </summary>
		Dictionary<string, List<EffectObject>> m_effectPool;

		public EffectObjectPool() {
			m_effectPool = new Dictionary<string, List<EffectObject>>();
		}

		void Awake() {
			if (!applicationIsQuitting) {
				// Built once, at identity under the pool, so parked objects share the pool's
				// space.
				if (effect == null) {
					effect = new GameObject("2_Effects").transform;
					effect.transform.parent = transform;
					effect.transform.localPosition = Vector3.zero;
					effect.transform.localRotation = Quaternion.identity;
					effect.transform.localScale = Vector3.one;
				}

				// Keeps the pool and every object parked under it alive across scene loads.
				DontDestroyOnLoad(gameObject);
			}
		}

		/// <summary>
		/// Prewarms the pool with one new idle object per name. These default to isAutoDestory
		/// false, while objects created on demand get true.
		/// </summary>
		public void CreateEffect(string[] effectNames, bool isAutoDestory = false) {
			for (int i = 0; i < effectNames.Length; i++) {
				_CreateEffectObject(effectNames[i], isAutoDestory);
			}
		}

		/// <summary>
		/// 顯示物件
		/// </summary>
		public EffectObject ShowObject(string effectType, bool isCreate = true, System.Action endCallback = null) {
			// An empty type returns null without touching the pool.
			if (effectType == string.Empty) {
				return null;
			}

			EffectObject effectObject = _GetEffectObject(effectType, isCreate);
			if (effectObject != null) {
				// Unlisting happens before the object's own ShowObject, so a shown object cannot
				// be handed out again.
				ActiveObject(effectObject);
				effectObject.ShowObject(endCallback);
			}
				
			return effectObject;
		}

		/// <summary>
		/// 顯示物件 (設定世界座標、父物件)
		/// </summary>
		public EffectObject ShowObject(string effectType, Transform parent, Vector3 worldPosition, bool isCreate = true, System.Action endCallback = null) {
			if (effectType == string.Empty) {
				return null;
			}

			EffectObject effectObject = ShowObject(effectType, isCreate, endCallback);
			if (effectObject != null) {
				effectObject.transform.parent = parent;
				effectObject.transform.position = worldPosition;
				// Assigning parent keeps the world scale, so localScale is reset to take on the
				// parent's scale.
				effectObject.transform.localScale = Vector3.one;
			}

			return effectObject;
		}

		/// <summary>
		/// 顯示物件 (設定local座標、父物件)
		/// </summary>
		public EffectObject ShowObject_LocalPosition(string effectType, Transform parent, Vector3 localPosition, bool isCreate = true, System.Action endCallback = null) {
			if (effectType == string.Empty) {
				return null;
			}

			EffectObject effectObject = ShowObject(effectType, isCreate, endCallback);
			if (effectObject != null) {
				effectObject.transform.parent = parent;
				effectObject.transform.localPosition = localPosition;
				effectObject.transform.localScale = Vector3.one;
			}

			return effectObject;
		}

		EffectObject _GetEffectObject(string effectType, bool isCreate = true) {
			if (!m_effectPool.ContainsKey(effectType)) {
				m_effectPool.Add(effectType, new List<EffectObject>());
			}

			// 池裡的物件
			if (m_effectPool[effectType].Count > 0) {
				// Hands out the first idle entry, which stays listed until ShowObject removes it
				// through ActiveObject.
				return m_effectPool[effectType][0];
			}

			// 創造新的
			if (isCreate) {
				// _CreateEffectObject adds the new object to the idle list, and ShowObject removes
				// it again at once.
				return _CreateEffectObject(effectType);
			}

			return null;
		}

		EffectObject _CreateEffectObject(string effectType, bool isAutoDestory = true) {
			EffectObject effectObject = EffectObject.CreateEffectObject(effectType);

			if (effectObject != null) {
				effectObject.isAutoDestory = isAutoDestory;

				_AddEffectObjectPool(effectObject);
			}

			return effectObject;
		}

		/// <summary>
		/// 從池中取出物件
		/// </summary>
		public void ActiveObject(EffectObject effectObject) {
			_RemoveEffectObjectPool(effectObject);
		}

		/// <summary>
		/// 刪除於池中物件
		/// </summary>
		public void DestoryObject(EffectObject effectObject) {
			// Only unlists the object and leaves its GameObject in place.
			_RemoveEffectObjectPool(effectObject);
		}

		/// <summary>
		/// 停止於池中的物件
		/// </summary>
		public void DeactiveUnit(EffectObject effectObject) {
			_AddEffectObjectPool(effectObject);
		}

		void _AddEffectObjectPool(EffectObject effectObject){
			if (effectObject != null) {
				effectObject.transform.parent = effect;
				effectObject.transform.localScale = Vector3.one;
				// Parks the object 9999 units above the root, away from the usual view.
				effectObject.transform.localPosition = new Vector3(0, 9999, 0);

				if (!m_effectPool.ContainsKey(effectObject.effectType)) {
					m_effectPool.Add(effectObject.effectType, new List<EffectObject>());
				}

				// Skips duplicates, so deactivating the same object twice still lists it once.
				if (!m_effectPool[effectObject.effectType].Contains(effectObject)) {
					m_effectPool[effectObject.effectType].Add(effectObject);
				}
			}
		}

		void _RemoveEffectObjectPool(EffectObject effectObject){
			if (effectObject != null) {
				// Objects that are not listed are ignored, so a second removal does nothing.
				if (m_effectPool.ContainsKey(effectObject.effectType) && m_effectPool[effectObject.effectType].Contains(effectObject)) {
					m_effectPool[effectObject.effectType].Remove(effectObject);
				}
			}
		}
	}
}
