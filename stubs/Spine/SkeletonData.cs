// Stand-in for spine-csharp's SkeletonData, Skin and Attachment. The data is blank (the art is a placeholder):
// every animation name exists with a fixed duration and no events, every skin and attachment name exists.
using System.Collections.Generic;

namespace Spine
{
	public class Skin
	{
		public string name;
		public Skin(string name) { this.name = name; }
		public string Name { get { return name; } }
	}

	public class Attachment
	{
		public string Name;
		public Attachment(string name) { Name = name; }
	}

	public class SkeletonData
	{
		public const float BlankAnimationDuration = 1f;

		public string name;
		readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();
		readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

		public SkeletonData(string name) { this.name = name; }

		public Animation FindAnimation(string animationName)
		{
			if (animationName == null) return null;
			Animation a;
			if (!animations.TryGetValue(animationName, out a)) animations[animationName] = a = new Animation(animationName, BlankAnimationDuration);
			return a;
		}

		public Skin FindSkin(string skinName)
		{
			if (skinName == null) return null;
			Skin s;
			if (!skins.TryGetValue(skinName, out s)) skins[skinName] = s = new Skin(skinName);
			return s;
		}
	}

	public class AnimationStateData
	{
		public SkeletonData skeletonData;

		public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }

		public SkeletonData SkeletonData { get { return skeletonData; } }
	}
}
