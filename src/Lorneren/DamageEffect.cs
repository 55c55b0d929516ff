/*
 * Shows a floating number over a unit with a single coroutine that can be restarted. HideObject
 * stops that coroutine before hiding, so a hidden object is never moved.
 */
using UnityEngine;
using System.Collections;

namespace Lorneren {
	/// <summary>
	/// Floating number over a unit (damage, recovery or gained exp): waits, rises for a moment, then hides.
	/// </summary>
	public class DamageEffect : EffectObject {
		public tk2dTextMesh damageText;
		public float moveDistance = 0.3f;
		public float showTime = 0.8f;

		Coroutine m_damageCoroutine;

		public void StartDamageEffect(int damage, float delayTime, bool isExp = false) {
			if (damageText != null) {
				damageText.text = isExp ? string.Format("+{0} Exp", damage) : damage.ToString();
			}

			// A restart stops the previous rise, so two coroutines never move the same transform
			// at once.
			if (m_damageCoroutine != null) {
				StopCoroutine(m_damageCoroutine);
			}
			m_damageCoroutine = StartCoroutine(_DamageEffect(delayTime));
		}

		IEnumerator _DamageEffect(float delayTime) {
			if (0f < delayTime) {
				yield return new WaitForSeconds(delayTime);
			}

			Vector3 startPos = cachedTransform.position;
			float timer = 0f;
			while (timer < showTime) {
				timer += Time.deltaTime;
				// The clamp keeps the last frame at exactly moveDistance even when timer
				// overshoots showTime. For example, timer 0.4 with showTime 0.8 lifts the text by
				// half of 0.3, which is 0.15.
				cachedTransform.position = startPos + new Vector3(0f, moveDistance * Mathf.Clamp01(timer / showTime), 0f);
				yield return null;
			}

			// This is cleared before HideObject so that HideObject does not stop the coroutine
			// that is calling it.
			m_damageCoroutine = null;
			HideObject();
		}

		public override void HideObject() {
			if (!m_isShow) {
				return;
			}

			if (m_damageCoroutine != null) {
				StopCoroutine(m_damageCoroutine);
				m_damageCoroutine = null;
			}

			base.HideObject();
		}
	}
}
