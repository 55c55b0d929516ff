// Stand-in for spine-unity's SkeletonDataAsset: a placeholder asset whose skeleton data is blank.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
	public class SkeletonDataAsset : ScriptableObject
	{
		SkeletonData mSkeletonData;
		AnimationStateData mStateData;

		public SkeletonData GetSkeletonData(bool quiet)
		{
			if (mSkeletonData == null) mSkeletonData = new SkeletonData(name);
			return mSkeletonData;
		}

		public AnimationStateData GetAnimationStateData()
		{
			if (mStateData == null) mStateData = new AnimationStateData(GetSkeletonData(false));
			return mStateData;
		}
	}
}
