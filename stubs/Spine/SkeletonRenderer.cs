// Stand-in for spine-unity's SkeletonRenderer: builds the Skeleton from its data asset (nothing is drawn).
using UnityEngine;

namespace Spine.Unity
{
	[RequireComponent(typeof(MeshRenderer))]
	public class SkeletonRenderer : MonoBehaviour
	{
		public SkeletonDataAsset skeletonDataAsset;
		public string initialSkinName;
		public Skeleton skeleton;

		public Skeleton Skeleton { get { Initialize(false); return skeleton; } }
		public SkeletonDataAsset SkeletonDataAsset { get { return skeletonDataAsset; } }
		public bool valid { get { return skeleton != null; } }

		protected virtual void Awake()
		{
			Initialize(false);
		}

		// Without an asset (views of the stand-in have no art) a blank one named after the object is used.
		public virtual void Initialize(bool overwrite)
		{
			if (valid && !overwrite) return;
			if (skeletonDataAsset == null)
			{
				skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
				skeletonDataAsset.name = name;
			}
			skeleton = new Skeleton(skeletonDataAsset.GetSkeletonData(false));
			if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
		}
	}
}
