/*
 * Plays a one-shot landmine effect made of Spine animations and/or a particle system, and reports
 * the hit to the owning LandmineActionObject. The first Spine track's "hit" event calls Hit. With
 * particles, a coroutine waits hitTime, then waits out the rest of the particle time. Of the Spine
 * completion and the particle timer, the one that finishes first only ends its own part, and the
 * one that finishes last hides the object. Hiding unsubscribes the track, stops the particles,
 * deactivates the object and runs the end action.
 */
using UnityEngine;
using System.Collections;
using System;
using Spine;
using Spine.Unity;

namespace Lorneren
{
	public class LandmineObject : MonoBehaviour
	{
		public float delayTime = 0.1f;

		[System.NonSerialized]
		public TrackEntry track;

		public LandmineActionObject landmineActionObj;
		public SkeletonAnimation[] spineEffects;

		public ParticleSystem particleEffect;

		public float hitTime = 0.0f;

		System.Action m_endAction;

		public void Init(LandmineActionObject lanemineActionObj)
		{
			this.landmineActionObj = lanemineActionObj;

			HideObject();
		}

		bool m_isPlayParticle = false;
		bool isPause = false;

		public void ShowObject(System.Action endAction = null)
		{
			if (spineEffects != null) {
				for (int i = 0; i < spineEffects.Length; i++) {
					// Only the first Spine effect's track is subscribed; the others play alongside
					// it without events.
					if (i == 0) {
						//initialzie animation track event
						track = spineEffects[i].state.SetAnimation(0, "animation", false);
						if (track != null) {
							track.Event += Track_Event;
							track.End += Track_End;
							track.Complete += Track_Complete;
						}
					} else {
						spineEffects[i].state.SetAnimation(0, "animation", false);
					}
				}
			}
			
			m_endAction = endAction;
			gameObject.SetActive(true);
			
			if (particleEffect != null) {
				particleEffect.Play();
				m_isPlayParticle = true;

				// The timer length is startLifetimeMultiplier plus duration; for example, duration
				// 1 and lifetime 2 give 3 seconds, with the hit at hitTime.
				StartCoroutine(delayHideObject(particleEffect.main.startLifetimeMultiplier + particleEffect.main.duration));
			}
		}

		public void SetPause(bool isPause)
		{
			this.isPause = isPause;
		}
		
		public void HideObject()
		{
			_EndSpineAnimtion();
			_EndParticleEffect();
			
			gameObject.SetActive(false);
			if (m_endAction != null) {
				m_endAction();
				// Cleared after it runs, so a later HideObject does not run it again.
				m_endAction = null;
			}
		}
	
		private void _EndSpineAnimtion()
		{
			if (track != null) {
				track.Event -= Track_Event;
				track.End -= Track_End;
				track.Complete -= Track_Complete;
				track = null;
			}
		}
		
		private void _EndParticleEffect()
		{
			if (particleEffect != null) {
				particleEffect.Stop();
				particleEffect.Clear();
				particleEffect.IsAlive();
			}
			
			m_isPlayParticle = false;
		}
		
		void Track_Complete(TrackEntry trackEntry)
		{
			if (m_isPlayParticle) {
				_EndSpineAnimtion();
			} else {
				HideObject();
			}
		}

		void Track_Event(TrackEntry trackEntry, Spine.Event e)
		{
			switch (e.data.name) {
				case "hit":
					if (landmineActionObj != null) {
						landmineActionObj.Hit(this.transform.position);
					}
					break;
			}
		}

		void Track_End(TrackEntry trackEntry)
        {

        }
    	IEnumerator delayHideObject(float time)
    	{
			yield return new WaitForSeconds(hitTime);

			// Without Spine effects there is no hit event, so the timer reports the hit itself.
			if (spineEffects == null || spineEffects.Length == 0) {
				landmineActionObj.Hit(this.transform.position);
        	}

			yield return new WaitForSeconds(time - hitTime);

    		if (track != null) {
    			_EndParticleEffect();
    		} else {
    			HideObject();
    		}
    	}
	}
}
