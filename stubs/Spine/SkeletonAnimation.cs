// Stand-in for spine-unity's SkeletonAnimation: advances its AnimationState by Time.deltaTime x timeScale each frame.
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonAnimation : SkeletonRenderer
	{
		public AnimationState state;
		public float timeScale = 1f;

		public override void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			base.Initialize(overwrite);
			state = new AnimationState(skeletonDataAsset.GetAnimationStateData());
		}

		protected virtual void Update()
		{
			if (state != null) state.Update(Time.deltaTime * timeScale);
		}
	}
}
