/*
 * Shows a text message that rises, scales and fades over one second, driven by three animation
 * curves, and then hides itself. ShowObject resets the text to transparent at the origin, and
 * StartMessageAnimate sets the message and restarts the animation.
 */
using UnityEngine;
using System.Collections;

namespace Lorneren {
	public class MessageEffect : EffectObject {
		public TextMesh text;
		public SpriteRenderer messageBox;

		public AnimationCurve scaleCurve;
		public AnimationCurve posionCurve;
		public AnimationCurve alphaCurve;
		Coroutine m_animateCoroutine;
		
		public override void ShowObject(System.Action eventTrigger = null) {
			base.ShowObject(eventTrigger);
			
			Color tempColor = text.color;
			tempColor.a = 0;
			
			text.transform.localPosition = Vector3.zero;
			text.color = tempColor;
		}
		
		public void StartMessageAnimate(string message) {
			Color tempColor = text.color;
			tempColor.a = 0;
			
			text.color = tempColor;
			text.transform.localPosition = Vector3.zero;
			text.text = string.Format("{0}", message);

			// Stops any running animation so that two coroutines never drive the text at once.
			if (m_animateCoroutine != null) {
				StopCoroutine(m_animateCoroutine);
			}
			
			m_animateCoroutine = StartCoroutine(_Animate());
		}

		public override void HideObject() {
			if (m_animateCoroutine != null) {
				StopCoroutine(m_animateCoroutine);
				m_animateCoroutine = null;
			}

			base.HideObject();
		}

		IEnumerator _Animate() {
			float effectTime = 1f;
			float effectTimer = 0;
			float moveDistance = 0.4f;

			Color tempColor = text.color;
			Vector3 tempPos = text.transform.localPosition;

			while (effectTimer < effectTime) {
				effectTimer += Time.deltaTime;
				// For example, after 0.25 seconds rate is 0.25, and a position curve value of 0.5
				// gives y = 0.4 × 0.5 = 0.2.
				float rate = Mathf.Clamp01(effectTimer / effectTime);

				tempPos.y = moveDistance * posionCurve.Evaluate(rate);
				// Only y is animated; x and z keep their starting values, which are zero after a
				// reset.
				text.transform.localPosition = tempPos;

				text.transform.localScale = Vector3.one * scaleCurve.Evaluate(rate);
				tempColor.a = alphaCurve.Evaluate(rate);
				text.color = tempColor;

				yield return null;
			}
			
			// Cleared before HideObject so that HideObject does not stop this coroutine while it
			// is still running.
			m_animateCoroutine = null;
			HideObject();
		}
	}
}
