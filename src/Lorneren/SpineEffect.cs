/*
 * Drives a Spine SkeletonAnimation on track 0 as a pooled effect. PlayAnimation replaces the
 * current animation and AddAnimation queues one after it. When a non-looping animation with
 * completeHide finishes, HideObject runs one frame later.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;

namespace Lorneren {
	[RequireComponent(typeof(SkeletonAnimation))]
	public class SpineEffect : EffectObject {
		/// <summary>
		/// Can be assigned in the Inspector; otherwise Awake falls back to the required component.
		/// </summary>
		public SkeletonAnimation skeleton;

		void Awake(){
			if (skeleton == null) {
				skeleton = GetComponent<SkeletonAnimation>();
			}
		}

		public override void ShowObject(System.Action endCallback = null){
			base.ShowObject(endCallback);
		}

		public void ShowObject(string animationName = "animation", bool isLoop = false, System.Action endCallback = null){
			base.ShowObject(endCallback);

		}

		public TrackEntry PlayAnimation(string animationName = "animation", bool isLoop = false, bool completeHide = true){
			// SetAnimation replaces whatever is playing on track 0 now.
			TrackEntry returnTrack = skeleton.state.SetAnimation(0, animationName, isLoop);

			if (!isLoop && completeHide) {
				returnTrack.Complete += Track_End;
			}

			return returnTrack;
		}

		public TrackEntry AddAnimation(string animationName = "animation", bool isLoop = false, float delayTime = 0, bool completeHide = true){
			// Queues after the current track 0 entry, starting delayTime seconds later.
			TrackEntry returnTrack = skeleton.state.AddAnimation(0, animationName, isLoop, delayTime);

			if (!isLoop && completeHide) {
				returnTrack.Complete += Track_End;
			}

			return returnTrack;
		}

		void Track_End(TrackEntry trackEntry){
			trackEntry.End -= Track_End;
			// Hides one frame later, outside the Complete event call.
			StartCoroutine(delayHideObject());
		}

		IEnumerator delayHideObject(){
			yield return null;

			HideObject();
		}

		/// <summary>
		/// The caller must run this with StartCoroutine; the action, if not null, runs after
		/// delayTime seconds.
		/// </summary>
		public IEnumerator delayAction(float delayTime, System.Action action) {
			yield return new WaitForSeconds(delayTime);

			if (action != null) {
				action();
			}
		}

		public override void HideObject(){
			// Returns early while the inherited m_isShow is false.
			if (!m_isShow) {
				return;
			}

			base.HideObject();
		}
	}
}
