/*
 * Animates one meteor. ShowObject places moveObject at the start point and runs _Move, which waits
 * delayTime, plays the start sound and lerps toward endPos over downTime. On arrival it stops the
 * tail, spawns the hit effect and sound, and calls Hit. It then clears its handle, runs the end
 * action and hides, which parks the meteor rather than deactivating it.
 */
using UnityEngine;
using System.Collections;
using System;

namespace Lorneren
{
	public class MetorObject : MonoBehaviour
	{
		public MetorActionObject metorActionObject;

		public Transform moveObject;

		public ParticleSystem tailParticle;

		private Coroutine m_moveCoroutine;

		/// <summary>
		/// True from ShowObject until the move finishes or HideObject runs.
		/// </summary>
		public bool isMove
		{
			get { return m_moveCoroutine != null; }
		}

		bool isPause = false;

		public void Init(MetorActionObject metorActionObject)
		{
			this.metorActionObject = metorActionObject;
			
			HideObject();
		}
		
		public void SetDir(TObject.CampType targetCampType)
		{
			moveObject.localScale = new Vector3(targetCampType == TObject.CampType.Enemy ? -1 : 1, 1, 1);
		}

		public void ShowObject(Vector3 startPos, Vector3 endPos, float delayTime, float downTime, System.Action endAction = null)
		{
			if (tailParticle != null) {
				tailParticle.Play();
			}

			if (m_moveCoroutine != null) {
				StopCoroutine(m_moveCoroutine);
			}

			moveObject.position = startPos;
			m_moveCoroutine = StartCoroutine(_Move(startPos, endPos, delayTime, downTime, endAction));
		}

		public void SetPause(bool isPause)
		{
			this.isPause = isPause;
		}
		
		public void HideObject()
		{
			if (m_moveCoroutine != null) {
				StopCoroutine(m_moveCoroutine);
				m_moveCoroutine = null;
			}

			moveObject.position = new Vector3(0, 9999, 0);

			if (tailParticle != null) {
				tailParticle.Stop();
				tailParticle.Clear();
				tailParticle.IsAlive();
			}
		}

		IEnumerator _Move(Vector3 startPos, Vector3 endPos, float delayTime, float downTime, System.Action endAction = null)
		{
			yield return new WaitForSeconds(delayTime);

			if (!string.IsNullOrEmpty(metorActionObject.startSound)) SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, metorActionObject.startSound);

			float downTimer = 0;
			while (downTimer < downTime) {
				// While paused the timer stands still, so the fall resumes where it stopped.
				if (!isPause) {
					downTimer += Time.deltaTime;

					float value = downTimer / downTime;

					// Example: downTime 1 at 50 frames per second lerps 2 percent per frame. The
					// frame where value reaches 1 snaps to endPos and runs the landing once,
					// because the loop then exits.
					if (value < 1f) {
						moveObject.position = Vector3.Lerp(startPos, endPos, value);

					} else {
						moveObject.position = endPos;

						if (tailParticle != null) {
							tailParticle.Stop();
							tailParticle.Clear();
							tailParticle.IsAlive();
						}
						
						if (!string.IsNullOrEmpty(metorActionObject.hitEffect)) {
							EffectObject effectObj = EffectObjectPool.Instance.ShowObject(metorActionObject.hitEffect, BattleStage.Instance.Stage, endPos, true);
							if (effectObj is SpineEffect) {
								(effectObj as SpineEffect).PlayAnimation("animation", false, true);
							}
						}

						if (!string.IsNullOrEmpty(metorActionObject.hitSound)) SoundManager.instance.PlayUISound(SoundManager.SoundType.effect, metorActionObject.hitSound);

						metorActionObject.Hit(endPos);
					}
				}
				yield return null;
			}
			
			// Cleared before endAction, so the owner's CheckEndAction sees this meteor as stopped.
			m_moveCoroutine = null;
			
			if (endAction != null) endAction();
			
			HideObject();
		}
	}
}
