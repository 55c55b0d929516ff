/*
 * Wraps a ParticleSystem as a pooled effect. It plays the system when shown and, for systems that
 * do not loop, hides itself once the particles can finish.
 */
using UnityEngine;
using System.Collections;

namespace Lorneren {
	public class ParticleEffect : EffectObject {
		ParticleSystem m_particle;

		void Awake(){
			m_particle = GetComponent<ParticleSystem>();

			// Adds a ParticleSystem when the object has none, so m_particle is set after Awake.
			if (m_particle == null) {
				m_particle = gameObject.AddComponent<ParticleSystem>();
			}
		}
		
		public override void ShowObject(System.Action endCallback = null){
			base.ShowObject(endCallback);

			if (m_particle != null) {
				m_particle.Play();

				if (!m_particle.main.loop) {
					// Waits duration plus start lifetime, for example 2 + 1.5 = 3.5 seconds.
					StartCoroutine(delayHideObject(m_particle.main.startLifetimeMultiplier + m_particle.main.duration));
				}
			}
		}

		IEnumerator delayHideObject(float time){
			yield return new WaitForSeconds(time);

			HideObject();
		}

		public override void HideObject(){
			if (!m_isShow) {
				return;
			}

			if (m_particle != null) {
				m_particle.Stop();
				// Clear drops live particles so the next show starts empty.
				m_particle.Clear();
				m_particle.IsAlive();
			}

			base.HideObject();
		}
	}
}
