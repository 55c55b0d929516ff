// Stand-in for spine-unity's SkeletonDataAsset: skeleton data from its Spine JSON text asset (only animation event keys are read), else blank.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		public TextAsset skeletonJSON;
		SkeletonData mSkeletonData;
		AnimationStateData mStateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (mSkeletonData == null) mSkeletonData = new SkeletonData(name, skeletonJSON != null ? skeletonJSON.text : null);
			return mSkeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (mStateData == null) mStateData = new AnimationStateData(GetSkeletonData(false));
			return mStateData;
		}
	}
}
